// Stand-in for Xamarin.Forms Application, pages, navigation stacks and alerts (alerts are held until answered).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        bool appeared;

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create("IconImageSource", typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(Page), false);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;


        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        // Pages shown inside this one (the current page of a NavigationPage, Master and Detail, the selected tab).
        internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();

        public void SendAppearing()
        {
            if (appeared)
                return;
            appeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var p in ShownChildren.ToList())
                p.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!appeared)
                return;
            appeared = false;
            foreach (var p in ShownChildren.ToList())
                p.SendDisappearing();
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal bool HasAppeared => appeared;

        // What the Android back button does: the page may handle it, else the owning navigation pops.
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel) => Alert.Show(title, message, null, cancel, null, null);

        /// <summary>
        /// A null or empty cancel text is accepted here, whereas Xamarin.Forms throws
        /// ArgumentNullException for it.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await Alert.Show(title, message, accept, cancel, null, null) == accept && accept != null;


    }

    // An alert or action sheet waiting for the user; Answer(button) completes the page's Task.
    public sealed class Alert
    {
        static readonly List<Alert> open = new List<Alert>();
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Accept { get; private set; }
        public string Cancel { get; private set; }
        public string Destruction { get; private set; }
        public bool IsActionSheet { get; private set; }
        public IReadOnlyList<string> Buttons { get; private set; }

        // Open alerts, the one shown last at the end.
        public static IReadOnlyList<Alert> Open { get { lock (open) return open.ToList(); } }
        public static Alert Current { get { lock (open) return open.LastOrDefault(); } }
        public static event EventHandler Opened;

        internal static Task<string> Show(string title, string message, string accept, string cancel, string destruction, string[] buttons)
        {
            var a = new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel, Destruction = destruction, IsActionSheet = buttons != null };
            var all = new List<string>();
            if (buttons != null)
                all.AddRange(buttons.Where(b => b != null));
            if (destruction != null)
                all.Add(destruction);
            if (accept != null)
                all.Add(accept);
            if (cancel != null)
                all.Add(cancel);
            a.Buttons = all;
            lock (open)
                open.Add(a);
            Opened?.Invoke(a, EventArgs.Empty);
            return a.answer.Task;
        }

        // Presses the button with this text (null = dismissed with back).
        public void Answer(string button)
        {
            lock (open)
                if (!open.Remove(this))
                    throw new InvalidOperationException("This alert is no longer open");
            answer.SetResult(button != null && Buttons.Contains(button) ? button : null);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class TemplatedPage : Page { }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create("BarBackgroundColor", typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(NavigationPage), Color.Default);

        public NavigationPage() { Navigation = new NavigationProxy(this); }
        public NavigationPage(Page root) : this() { Push(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => stack.LastOrDefault();
        public Page RootPage => stack.FirstOrDefault();
        internal IReadOnlyList<Page> Stack => stack;


        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);

        internal override IEnumerable<Page> ShownChildren => stack.Count > 0 ? new[] { CurrentPage } : Enumerable.Empty<Page>();
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(stack);

        void Push(Page page)
        {
            var old = CurrentPage;
            stack.Add(page);
            page.Navigation = Navigation;
            Adopt(page);
            if (HasAppeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
            OnPropertyChanged(nameof(CurrentPage));
        }

        internal Task PushAsync(Page page)
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("Page must not already have a parent.");
            Push(page);
            return Task.CompletedTask;
        }

        internal Task<Page> PopAsync()
        {
            if (stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var page = CurrentPage;
            stack.RemoveAt(stack.Count - 1);
            if (HasAppeared)
            {
                page.SendDisappearing();
                CurrentPage.SendAppearing();
            }
            page.Parent = null;
            OnPropertyChanged(nameof(CurrentPage));
            return Task.FromResult(page);
        }

        internal Task PopToRootAsync()
        {
            if (stack.Count <= 1)
                return Task.CompletedTask;
            var top = CurrentPage;
            var removed = stack.Skip(1).ToList();
            stack.RemoveRange(1, stack.Count - 1);
            if (HasAppeared)
            {
                top.SendDisappearing();
                CurrentPage.SendAppearing();
            }
            foreach (var p in removed)
                p.Parent = null;
            OnPropertyChanged(nameof(CurrentPage));
            return Task.CompletedTask;
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage)
            {
                PopAsync();
                return;
            }
            if (stack.Remove(page))
                page.Parent = null;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            int i = stack.IndexOf(before);
            if (i < 0)
                throw new ArgumentException("before must be in the navigation stack");
            stack.Insert(i, page);
            page.Navigation = Navigation;
            Adopt(page);
        }

        // Back button: the shown page may handle it, else pop when there is something to pop.
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return false;
        }
    }


    public class MasterDetailPage : Page
    {
        Page master, detail;

        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create("IsPresented", typeof(bool), typeof(MasterDetailPage), false);
        public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.Create("IsGestureEnabled", typeof(bool), typeof(MasterDetailPage), true);

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }

        public Page Master
        {
            get => master;
            // Any page is taken as Master here, whereas Xamarin.Forms throws
            // InvalidOperationException when the Master page has no Title.
            set { Swap(ref master, value); OnPropertyChanged(); }
        }

        public Page Detail
        {
            get => detail;
            set { Swap(ref detail, value); OnPropertyChanged(); }
        }

        void Swap(ref Page field, Page value)
        {
            var old = field;
            field = value;
            if (old == value)
                return;
            if (old != null && HasAppeared)
                old.SendDisappearing();
            Adopt(value);
            if (value != null && HasAppeared)
                value.SendAppearing();
        }

        internal override IEnumerable<Page> ShownChildren => new[] { master, detail }.Where(p => p != null);
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(ShownChildren);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }
            return detail != null && detail.SendBackButtonPressed();
        }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        T current;

        protected MultiPage()
        {
            var c = new ObservableCollection<T>();
            c.CollectionChanged += (s, e) =>
            {
                foreach (var p in e.NewItems?.OfType<T>() ?? Enumerable.Empty<T>())
                    Adopt(p);
                // Only added pages are handled: a removed page keeps its Parent and can stay
                // CurrentPage, whereas Xamarin.Forms moves CurrentPage to the first remaining
                // child when the current one is removed.
                if (CurrentPage == null && c.Count > 0)
                    CurrentPage = c[0];
            };
            Children = c;
        }

        public IList<T> Children { get; }
        public event EventHandler CurrentPageChanged;

        public T CurrentPage
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                var old = current;
                current = value;
                if (HasAppeared)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
                OnPropertyChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<Page> ShownChildren => current != null ? new Page[] { current } : Enumerable.Empty<Page>();
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);
    }

    public class TabbedPage : MultiPage<Page>
    {
        public Color BarBackgroundColor { get => Get<Color>(); set => Set(value); }
        public Color BarTextColor { get => Get<Color>(); set => Set(value); }

        protected override bool OnBackButtonPressed() => CurrentPage != null && CurrentPage.SendBackButtonPressed();
    }


    // Navigation of one element: a NavigationPage's stack for the pages in it, the application's modal stack for all.
    sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        readonly List<Page> none = new List<Page>();

        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                    if (e is NavigationPage n)
                        return n;
                return null;
            }
        }

        NavigationPage Required => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No Application");

        public IReadOnlyList<Page> NavigationStack => (IReadOnlyList<Page>)Nav?.Stack ?? none;
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals ?? none;
        /// <summary>
        /// Every push and pop here finishes at once and ignores the animated argument, whereas in
        /// Xamarin.Forms animated chooses whether the transition is animated.
        /// </summary>
        public Task PushAsync(Page page) => Required.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Required.PushAsync(page);
        public Task<Page> PopAsync() => Required.PopAsync();
        public Task<Page> PopAsync(bool animated) => Required.PopAsync();
        public Task PopToRootAsync() => Required.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Required.PopToRootAsync();
        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
        public Task<Page> PopModalAsync() => App.PopModal();
        public Task<Page> PopModalAsync(bool animated) => App.PopModal();
        public void RemovePage(Page page) => Required.RemovePage(page);
        public void InsertPageBefore(Page page, Page before) => Required.InsertPageBefore(page, before);
    }

    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        internal readonly List<Page> Modals = new List<Page>();

        public Application()
        {
            current = this;
            Navigation = new NavigationProxy(this);
        }

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public INavigation Navigation { get; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                // A null MainPage is accepted here and only makes the old page disappear, whereas
                // Xamarin.Forms throws ArgumentNullException.
                if (mainPage == value)
                    return;
                var old = mainPage;
                mainPage = value;
                old?.SendDisappearing();
                Adopt(value);
                OnPropertyChanged();
                if (Modals.Count == 0)
                    value?.SendAppearing();
            }
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set { resources = value; RefreshResources(); }
        }

        internal ResourceDictionary ResourcesIfAny => resources;

        public override IEnumerable<Element> LogicalChildren => new Element[] { mainPage }.Concat(Modals).Where(p => p != null);

        // The app keeps its settings elsewhere (its database) and sets no Properties: there is nothing to save.
        public Task SavePropertiesAsync() => Task.CompletedTask;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal Task PushModal(Page page)
        {
            var top = Modals.LastOrDefault() ?? mainPage;
            Modals.Add(page);
            Adopt(page);
            top?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (Modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            page.SendDisappearing();
            (Modals.LastOrDefault() ?? mainPage)?.SendAppearing();
            page.Parent = null;
            return Task.FromResult(page);
        }

        // The page the user sees: the top modal page, else MainPage.
        public Page ShownPage => Modals.LastOrDefault() ?? mainPage;

        // Android back button: the shown page may handle it, else a modal page is popped. Returns false when the app would close.
        public bool SendBackButtonPressed()
        {
            var top = ShownPage;
            if (top != null && top.SendBackButtonPressed())
                return true;
            if (Modals.Count > 0)
            {
                PopModal();
                return true;
            }
            return false;
        }
    }
}
