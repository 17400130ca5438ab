// Stand-in for Xamarin.Forms gestures, menu/toolbar items, templates, cells, ListView, CollectionView, OnPlatform and visual states.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => Get(1); set => Set(value); }
        public event EventHandler Tapped;

        // The user taps the view this recognizer is attached to.
        public void SendTapped(View sender)
        {
            // One call fires Tapped and runs the command, whatever NumberOfTapsRequired says. In
            // Xamarin.Forms the platform recognizes a tap only after that many taps.
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, int gestureId, double totalx = 0, double totaly = 0) { StatusType = type; GestureId = gestureId; TotalX = totalx; TotalY = totaly; }
        public GestureStatus StatusType { get; }
        public int GestureId { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Nothing in this stub raises PanUpdated, so handlers never run. In Xamarin.Forms the
        /// platform raises it with Started, Running and Completed or Canceled as a pan proceeds.
        /// </summary>
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MenuItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(MenuItem));
        public string Text { get => Get<string>(); set => Set(value); }
        public ImageSource IconImageSource { get => Get<ImageSource>(); set => Set(value); }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;

        // The user chooses this item.
        public void Activate()
        {
            if (!IsEnabled)
                return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class DataTemplate
    {
        readonly Func<object> create;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { create = loadTemplate; }
        public DataTemplate(Type type) { create = () => Activator.CreateInstance(type); }
        public virtual object CreateContent() => create?.Invoke();
    }

    public abstract class Cell : Element
    {
        public double Height { get => Get(-1.0); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public event EventHandler Tapped;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        internal void SendTapped() => OnTapped();
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View
        {
            get => view;
            set { view = value; Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new Element[] { view }.Where(v => v != null));
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(TextCell));
        public static readonly BindableProperty DetailProperty = BindableProperty.Create("Detail", typeof(string), typeof(TextCell));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }

        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    // Base of ListView and CollectionView: realizes one item view per item of ItemsSource, with BindingContext = item.
    public abstract class ItemsViewBase<TRow> : View where TRow : Element
    {
        readonly List<TRow> rows = new List<TRow>();
        readonly List<TRow> headers = new List<TRow>();
        INotifyCollectionChanged observed;

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsViewBase<TRow>), null,
            propertyChanged: (b, o, n) => ((ItemsViewBase<TRow>)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ItemsViewBase<TRow>), null,
            propertyChanged: (b, o, n) => ((ItemsViewBase<TRow>)b).Realize());

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        // One realized row per item, in order (the items of all groups when grouped).
        public IReadOnlyList<TRow> Rows => rows;
        // Group header rows when grouped (BindingContext = the group).
        public IReadOnlyList<TRow> GroupHeaders => headers;
        public IReadOnlyList<object> Items => rows.Select(r => r.BindingContext).ToList();

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(headers).Concat(rows);

        internal virtual bool Grouped => false;
        internal virtual TRow CreateHeader(object group) => null;
        protected abstract TRow CreateRow(object item);

        /// <summary>
        /// Every row and header is rebuilt on each call, including after any change to an
        /// observable source, whatever the change was. Xamarin.Forms updates only the affected
        /// items and lets the platform realize cells as they scroll into view.
        /// </summary>
        internal void Realize()
        {
            if (observed != null)
                observed.CollectionChanged -= SourceChanged;
            observed = ItemsSource as INotifyCollectionChanged;
            if (observed != null)
                observed.CollectionChanged += SourceChanged;
            foreach (var r in rows.Concat(headers))
                r.Parent = null;
            rows.Clear();
            headers.Clear();
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                if (Grouped && item is IEnumerable group && !(item is string))
                {
                    var h = CreateHeader(item);
                    if (h != null)
                    {
                        h.BindingContext = item;
                        headers.Add(h);
                        Adopt(h);
                    }
                    foreach (var sub in group)
                        AddRow(sub);
                }
                else
                    AddRow(item);
            }
            OnPropertyChanged(nameof(Rows));
        }

        void AddRow(object item)
        {
            var row = CreateRow(item);
            if (row == null)
                return;
            row.BindingContext = item;
            rows.Add(row);
            Adopt(row);
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Device.BeginInvokeOnMainThreadIfNeeded(Realize);

        protected object CreateFromTemplate(DataTemplate template, object item)
        {
            // The item argument is ignored, so every row comes from the same template's
            // CreateContent. Xamarin.Forms picks a template per item when the template is a
            // DataTemplateSelector.
            return template?.CreateContent();
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : ItemsViewBase<Cell>
    {
        public new static readonly BindableProperty ItemsSourceProperty = ItemsViewBase<Cell>.ItemsSourceProperty;
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).Items.ToList().IndexOf(n))));
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView), false, BindingMode.TwoWay);

        public ListView() { }
        public ListView(ListViewCachingStrategy strategy) { CachingStrategy = strategy; }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }
        public ListViewSelectionMode SelectionMode { get => Get(ListViewSelectionMode.Single); set => Set(value); }
        public bool HasUnevenRows { get => Get<bool>(); set => Set(value); }
        public int RowHeight { get => Get(-1); set => Set(value); }
        public Color SeparatorColor { get => Get<Color>(); set => Set(value); }
        public SeparatorVisibility SeparatorVisibility { get => Get<SeparatorVisibility>(); set => Set(value); }
        public bool IsPullToRefreshEnabled { get => Get<bool>(); set => Set(value); }
        public ICommand RefreshCommand { get => Get<ICommand>(); set => Set(value); }
        public bool IsGroupingEnabled { get => Get<bool>(); set { Set(value); Realize(); } }
        public BindingBase GroupDisplayBinding { get => Get<BindingBase>(); set { Set(value); Realize(); } }
        public DataTemplate GroupHeaderTemplate { get => Get<DataTemplate>(); set { Set(value); Realize(); } }
        public object Header { get => Get<object>(); set => Set(value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        internal override bool Grouped => IsGroupingEnabled;

        protected override Cell CreateRow(object item) => AsCell(ItemTemplate == null ? null : CreateFromTemplate(ItemTemplate, item), item);

        internal override Cell CreateHeader(object group)
        {
            if (GroupHeaderTemplate != null)
                return AsCell(CreateFromTemplate(GroupHeaderTemplate, group), group);
            var c = new TextCell();
            if (GroupDisplayBinding != null)
                c.SetBinding(TextCell.TextProperty, GroupDisplayBinding);
            else
                c.Text = group?.ToString();
            return c;
        }

        static Cell AsCell(object content, object item)
            => content as Cell ?? (content is View v ? new ViewCell { View = v } : new TextCell { Text = item?.ToString() });

        // The user taps the row of this index (in Rows): selects it and raises ItemTapped.
        public void SendItemTapped(int index)
        {
            var cell = Rows[index];
            if (!cell.IsEnabled)
                return;
            var item = cell.BindingContext;
            cell.SendTapped();
            if (SelectionMode != ListViewSelectionMode.None)
                SelectedItem = item;
            var group = IsGroupingEnabled ? ItemsSource?.Cast<object>().FirstOrDefault(g => g is IEnumerable e && e.Cast<object>().Contains(item)) : null;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, index));
        }

        // The user pulls to refresh.
        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand != null && RefreshCommand.CanExecute(null))
                RefreshCommand.Execute(null);
        }

        public void EndRefresh() => IsRefreshing = false;
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) { PreviousSelection = previousSelection; CurrentSelection = currentSelection; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) { Orientation = orientation; }
        public ItemsLayoutOrientation Orientation { get; set; }
        public SnapPointsType SnapPointsType { get; set; }
        public SnapPointsAlignment SnapPointsAlignment { get; set; }
    }

    public enum SnapPointsType { None, Mandatory, MandatorySingle }
    public enum SnapPointsAlignment { Start, Center, End }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout() : base(ItemsLayoutOrientation.Vertical) { }
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation) { }
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation) : base(orientation) { Span = span; }
        public int Span { get; set; } = 1;
        public double HorizontalItemSpacing { get; set; }
        public double VerticalItemSpacing { get; set; }
    }

    public class CollectionView : ItemsViewBase<View>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(CollectionView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CollectionView)b).SelectionChangedFrom(o, n));

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public SelectionMode SelectionMode { get => Get<SelectionMode>(); set => Set(value); }
        public ICommand SelectionChangedCommand { get => Get<ICommand>(); set => Set(value); }
        public object SelectionChangedCommandParameter { get => Get<object>(); set => Set(value); }
        /// <summary>
        /// This value is only stored. No empty view is shown when ItemsSource has no items, as
        /// Xamarin.Forms would show one.
        /// </summary>
        public object EmptyView { get => Get<object>(); set => Set(value); }
        public IItemsLayout ItemsLayout { get => Get<IItemsLayout>(); set => Set(value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected override View CreateRow(object item)
        {
            var content = ItemTemplate == null ? null : CreateFromTemplate(ItemTemplate, item);
            return content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
        }

        void SelectionChangedFrom(object old, object now)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }));
            if (SelectionChangedCommand != null && SelectionChangedCommand.CanExecute(SelectionChangedCommandParameter))
                SelectionChangedCommand.Execute(SelectionChangedCommandParameter);
        }

        // The user taps the item of this index (in Rows).
        public void SendItemTapped(int index)
        {
            if (SelectionMode != SelectionMode.None)
                SelectedItem = Rows[index].BindingContext;
        }
    }

    public interface IItemsLayout { }

    [ContentProperty("Value")]
    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public T Android { get; set; }
        public T iOS { get; set; }
        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            // This always resolves for Android, whatever platform the code runs on. Xamarin.Forms
            // picks the entry that matches the running platform.
            var on = onPlatform.Platforms.FirstOrDefault(p => p.Platform != null && p.Platform.Contains(Device.Android));
            if (on != null)
                return (T)TypeConversion.To(on.Value, typeof(T));
            return onPlatform.Platforms.Count > 0 && EqualityComparer<T>.Default.Equals(onPlatform.Android, default(T)) ? onPlatform.Default : onPlatform.Android;
        }
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }
        public T Desktop { get; set; }
        public static implicit operator T(OnIdiom<T> onIdiom) => Device.Idiom == TargetIdiom.Tablet ? onIdiom.Tablet : Device.Idiom == TargetIdiom.Desktop ? onIdiom.Desktop : onIdiom.Phone;
    }

    [ContentProperty("Setters")]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Type TargetType { get; set; }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    public sealed class VisualStateGroupList : List<VisualStateGroup> { }

    // Visual states are kept (no rendering).
    public static class VisualStateManager
    {
        /// <summary>
        /// Groups set through this property are only stored. Nothing here applies a state's
        /// setters, whereas Xamarin.Forms applies them on VisualStateManager.GoToState and on its
        /// built-in Normal, Disabled and Focused changes.
        /// </summary>
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement), null);
    }
}
