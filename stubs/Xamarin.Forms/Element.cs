// Stand-in for Xamarin.Forms Element, VisualElement, View, resources and styles: the in-memory element tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent = value;
                if (value != null)
                    SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
                RefreshResources();
            }
        }

        public string StyleId { get; set; }
        public string ClassId { get; set; }

        // Children that inherit BindingContext and resources.
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected virtual void OnParentSet() { }

        protected virtual void OnChildAdded(Element child) { }

        // Raised on each ancestor when an element joins the tree (the Android platform part creates renderers then).
        public event EventHandler<ElementEventArgs> DescendantAdded;

        protected override void OnBindingContextChanged()
        {
            foreach (var c in LogicalChildren.ToList())
                if (c != null)
                    SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }

        internal void Adopt(Element child)
        {
            if (child == null)
                return;
            child.Parent = this;
            OnChildAdded(child);
            for (var e = this; e != null; e = e.Parent)
                e.DescendantAdded?.Invoke(this, new ElementEventArgs(child));
        }

        internal void RefreshResources()
        {
            ApplyDynamicResources();
            if (this is VisualElement ve)
                ve.ApplyImplicitStyle();
            foreach (var c in LogicalChildren.ToList())
                c?.RefreshResources();
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out var v))
                    return v;
            return null;
        }

        public T FindByName<T>(string name) => (T)FindByName(name);
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v))
                    return v;
                throw new KeyNotFoundException("The resource '" + key + "' is not present in the dictionary.");
            }
            set
            {
                items[key] = value;
                ResourceLookup.Changed(key);
            }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (items.TryGetValue(key, out value))
                return true;
            foreach (var m in MergedDictionaries.Reverse())
                if (m.TryGetValue(key, out value))
                    return true;
            return false;
        }

        public void Add(string key, object value) { items.Add(key, value); ResourceLookup.Changed(key); }
        public void Add(Style style) => this[style.Class != null ? "Xamarin.Forms.StyleClass." + style.Class : style.TargetType.FullName] = style;
        public void Add(ResourceDictionary merged) => MergedDictionaries.Add(merged);
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => items.Remove(key);
        public ICollection<string> Keys => items.Keys;
        public ICollection<object> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public void Clear() => items.Clear();
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)items).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)items).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => items.Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    // Finds a resource from an element up its parents to Application.Current, and re-applies dynamic resources when one changes.
    static class ResourceLookup
    {
        static readonly List<WeakReference<BindableObject>> tracked = new List<WeakReference<BindableObject>>();

        public static bool TryFind(Element from, string key, out object value)
        {
            for (var e = from; e != null; e = e.Parent)
            {
                var rd = e is VisualElement ve ? ve.ResourcesIfAny : e is Application a ? a.ResourcesIfAny : null;
                if (rd != null && rd.TryGetValue(key, out value))
                    return true;
            }
            value = null;
            var app = Application.Current;
            return app?.ResourcesIfAny != null && app.ResourcesIfAny.TryGetValue(key, out value);
        }

        public static void Track(BindableObject o)
        {
            lock (tracked)
                tracked.Add(new WeakReference<BindableObject>(o));
        }

        public static void Changed(string key)
        {
            List<BindableObject> live;
            lock (tracked)
            {
                tracked.RemoveAll(w => !w.TryGetTarget(out _));
                live = tracked.Select(w => w.TryGetTarget(out var t) ? t : null).Where(t => t != null).ToList();
            }
            foreach (var o in live)
                o.ApplyDynamicResources(key);
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public string Class { get; set; }

        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters)
            {
                if (s.Property == null)
                    continue;
                if (s.Value is DynamicResourceValue dr)
                    target.SetDynamicResource(s.Property, dr.Key);
                else
                    target.SetValue(s.Property, s.Value);
            }
        }
    }

    // A Setter value written as {DynamicResource key}.
    public sealed class DynamicResourceValue
    {
        public DynamicResourceValue(string key) { Key = key; }
        public string Key { get; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void RemovePage(Page page);
        void InsertPageBefore(Page page, Page before);
    }

    public abstract class NavigableElement : Element
    {
        INavigation navigation;
        public INavigation Navigation
        {
            get => navigation ?? (navigation = new NavigationProxy(this));
            internal set => navigation = value;
        }
    }

    public class VisualElement : NavigableElement
    {
        ResourceDictionary resources;
        Style implicitStyle;

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1.0);
        /// <summary>
        /// A new Style applies its setters, but the values of the Style it replaces stay set.
        /// Xamarin.Forms unapplies the previous style first.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((Style)n)?.Apply(b));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<string> StyleClass { get; set; }

        public VisualElement()
        {
            var t = new ObservableCollection<TriggerBase>();
            t.CollectionChanged += (s, e) =>
            {
                // Only added triggers are handled here. A trigger removed from Triggers stays
                // attached and keeps reacting, whereas Xamarin.Forms detaches it on removal.
                foreach (var x in e.NewItems?.OfType<TriggerBase>() ?? Enumerable.Empty<TriggerBase>())
                    x.Attach(this);
            };
            Triggers = t;
        }
        public IList<TriggerBase> Triggers { get; }

        // No layout pass: sizes are the requested ones.
        public double Width => WidthRequest;
        public double Height => HeightRequest;
        /// <summary>
        /// X and Y are fixed at 0 here. In Xamarin.Forms they come from the bounds that layout
        /// assigns to the element.
        /// </summary>
        public double X => 0;
        public double Y => 0;

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set { resources = value; RefreshResources(); }
        }

        internal ResourceDictionary ResourcesIfAny => resources;

        bool focused;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// This stub always returns true and raises Focused without any platform involved. In
        /// Xamarin.Forms the result depends on whether the platform grants focus, and an element
        /// with no renderer does not get focus.
        /// </summary>
        public bool Focus()
        {
            if (focused)
                return true;
            focused = true;
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!focused)
                return;
            focused = false;
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }


        internal void ApplyImplicitStyle()
        {
            if (IsSet(StyleProperty) && Style != implicitStyle)
                return;
            if (ResourceLookup.TryFind(this, GetType().FullName, out var s) && s is Style st && st != implicitStyle)
            {
                implicitStyle = st;
                st.Apply(this);
            }
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public abstract class TriggerBase : BindableObject
    {
        internal abstract void Attach(VisualElement target);
    }

    // Applies its setters while the binding's value equals Value, and restores the old values after.
    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal override void Attach(VisualElement target)
        {
            var watch = new Watcher();
            Dictionary<BindableProperty, object> saved = null;
            watch.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Watcher.Current))
                    return;
                bool match = string.Equals(Convert.ToString(watch.Current, System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                if (match && saved == null)
                {
                    saved = Setters.ToDictionary(x => x.Property, x => target.GetValue(x.Property));
                    foreach (var x in Setters)
                        target.SetValue(x.Property, x.Value);
                }
                else if (!match && saved != null)
                {
                    foreach (var kv in saved)
                        target.SetValue(kv.Key, kv.Value);
                    saved = null;
                }
            };
            watch.BindingContext = target.BindingContext;
            target.BindingContextChanged += (s, e) => watch.BindingContext = target.BindingContext;
            watch.SetBinding(Watcher.CurrentProperty, Binding);
        }

        sealed class Watcher : BindableObject
        {
            public static readonly BindableProperty CurrentProperty = BindableProperty.Create("Current", typeof(object), typeof(Watcher), new object());
            public object Current => GetValue(CurrentProperty);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));

        public View()
        {
            var g = new ObservableCollection<IGestureRecognizer>();
            g.CollectionChanged += (s, e) =>
            {
                foreach (var r in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>())
                    Adopt(r);
            };
            GestureRecognizers = g;
        }

        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        public override IEnumerable<Element> LogicalChildren => GestureRecognizers.OfType<Element>();
    }


}
