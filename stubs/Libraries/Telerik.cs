// Stand-in for Telerik UI for Xamarin (RadListView, RadBorder, RadButton, RadCheckBox, autocomplete pieces, data annotations): plain views, rows made from the templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadListView)bindable).OnItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadListView)bindable).Refill());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(RadListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadListView)bindable).Refill());
        public static readonly BindableProperty ItemSwipeContentTemplateProperty = BindableProperty.Create(nameof(ItemSwipeContentTemplate), typeof(DataTemplate), typeof(RadListView));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListView.SelectionMode), typeof(RadListView), ListView.SelectionMode.Single);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(RadListView), false);
        public static readonly BindableProperty IsPullToRefreshActiveProperty = BindableProperty.Create(nameof(IsPullToRefreshActive), typeof(bool), typeof(RadListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = BindableProperty.Create(nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadListView), false);
        public static readonly BindableProperty LoadOnDemandModeProperty = BindableProperty.Create(nameof(LoadOnDemandMode), typeof(LoadOnDemandMode), typeof(RadListView), ListView.LoadOnDemandMode.Automatic);
        public static readonly BindableProperty IsItemSwipeEnabledProperty = BindableProperty.Create(nameof(IsItemSwipeEnabled), typeof(bool), typeof(RadListView), false);
        public static readonly BindableProperty SwipeOffsetProperty = BindableProperty.Create(nameof(SwipeOffset), typeof(Thickness), typeof(RadListView), default(Thickness));

        readonly List<View> rows = new List<View>();
        readonly List<View> headers = new List<View>();
        readonly List<View> shown = new List<View>();
        View swipeContent;

        public RadListView()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refill();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate GroupHeaderTemplate
        {
            get => (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            set => SetValue(GroupHeaderTemplateProperty, value);
        }

        public DataTemplate ItemSwipeContentTemplate
        {
            get => (DataTemplate)GetValue(ItemSwipeContentTemplateProperty);
            set => SetValue(ItemSwipeContentTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ListView.SelectionMode SelectionMode
        {
            get => (ListView.SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public bool IsPullToRefreshActive
        {
            get => (bool)GetValue(IsPullToRefreshActiveProperty);
            set => SetValue(IsPullToRefreshActiveProperty, value);
        }

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        public LoadOnDemandMode LoadOnDemandMode
        {
            get => (LoadOnDemandMode)GetValue(LoadOnDemandModeProperty);
            set => SetValue(LoadOnDemandModeProperty, value);
        }

        public bool IsItemSwipeEnabled
        {
            get => (bool)GetValue(IsItemSwipeEnabledProperty);
            set => SetValue(IsItemSwipeEnabledProperty, value);
        }

        public Thickness SwipeOffset
        {
            get => (Thickness)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public ObservableCollection<PropertyGroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<PropertyGroupDescriptor>();

        public event EventHandler<ItemTapEventArgs> ItemTapped;

        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;

        /// <summary>One row per item, made from ItemTemplate, in the order shown.</summary>
        public IReadOnlyList<View> Rows => rows.ToList();

        /// <summary>Group header rows made from GroupHeaderTemplate (BindingContext = GroupHeaderContext).</summary>
        public IReadOnlyList<View> GroupHeaders => headers.ToList();

        /// <summary>The items in the order of their rows.</summary>
        public IReadOnlyList<object> Items => rows.Select(row => row.BindingContext).ToList();

        /// <summary>The user taps the item at index (of Items).</summary>
        public void SendItemTapped(int index)
        {
            var item = rows[index].BindingContext;
            if (SelectionMode != ListView.SelectionMode.None)
            {
                SelectedItem = item;
            }
            ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
        }

        /// <summary>The user pulls the list down.</summary>
        public void BeginRefresh()
        {
            if (!IsPullToRefreshEnabled)
            {
                return;
            }
            IsPullToRefreshActive = true;
            RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
        }

        /// <summary>
        /// shouldAnimate is ignored and the flag drops at once, while Telerik's RadListView uses it
        /// to choose whether the refresh indicator animates away.
        /// </summary>
        public void EndRefresh(bool shouldAnimate)
        {
            IsPullToRefreshActive = false;
        }

        /// <summary>The user scrolls to the end (Automatic) or taps "load more" (Manual): a load-on-demand source adds its next items.</summary>
        public Task LoadMore()
        {
            if (IsLoadOnDemandEnabled && ItemsSource is ListViewLoadOnDemandCollection source)
            {
                return source.LoadMore();
            }
            return Task.CompletedTask;
        }

        /// <summary>The user swipes the item at index (of Items): its swipe content shows after its row.</summary>
        public void SwipeItem(int index)
        {
            if (!IsItemSwipeEnabled || ItemSwipeContentTemplate == null)
            {
                return;
            }
            EndItemSwipe(false);
            swipeContent = Create(ItemSwipeContentTemplate, rows[index].BindingContext);
            Refill();
        }

        /// <summary>
        /// isAnimated is ignored and the swipe content goes at once, where Telerik can animate the
        /// row closing.
        /// </summary>
        public void EndItemSwipe(bool isAnimated)
        {
            if (swipeContent != null)
            {
                swipeContent = null;
                Refill();
            }
        }

        /// <summary>What is shown, in order: each group's header, its rows, the swiped row's swipe content after it.</summary>
        public override IEnumerable<Element> LogicalChildren => shown.ToList();

        void OnItemsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= OnCollectionChanged;
            }
            if (newSource != null)
            {
                newSource.CollectionChanged += OnCollectionChanged;
            }
            Refill();
        }

        /// <summary>Items may change on another thread; the rows are made on the UI loop.</summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UiLoop.IsOnLoop)
            {
                Refill();
            }
            else
            {
                Device.BeginInvokeOnMainThread(Refill);
            }
        }

        /// <summary>
        /// Every change to the items, templates, groups or swipe rebuilds all rows at once and
        /// keeps each one, with no virtualization, unlike Telerik's RadListView, which realizes
        /// rows as they scroll into view and updates them per change.
        /// </summary>
        void Refill()
        {
            var swipedItem = swipeContent?.BindingContext;
            foreach (var view in shown)
            {
                view.Parent = null;
            }
            rows.Clear();
            headers.Clear();
            shown.Clear();
            var items = (ItemsSource ?? new object[0]).Cast<object>().ToList();
            var descriptor = GroupDescriptors.FirstOrDefault();
            var groups = descriptor == null
                ? items.GroupBy(item => (object)null)
                : items.GroupBy(item => item?.GetType().GetProperty(descriptor.PropertyName)?.GetValue(item));
            foreach (var group in groups)
            {
                if (descriptor != null && GroupHeaderTemplate != null)
                {
                    var header = Create(GroupHeaderTemplate, new GroupHeaderContext(group.Key));
                    headers.Add(header);
                    shown.Add(header);
                }
                foreach (var item in group)
                {
                    var row = Create(ItemTemplate, item);
                    rows.Add(row);
                    shown.Add(row);
                    if (swipeContent != null && Equals(item, swipedItem))
                    {
                        swipeContent.Parent = this;
                        shown.Add(swipeContent);
                    }
                }
            }
            OnPropertyChanged(nameof(Rows));
        }

        View Create(DataTemplate template, object item)
        {
            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View
                : content is ListViewTemplateCell templateCell ? templateCell.View
                : content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = this;
            return view;
        }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    /// <summary>
    /// Only None and Single exist in this stub, unlike Telerik, whose SelectionMode also offers
    /// Multiple.
    /// </summary>
    public enum SelectionMode
    {
        None,
        Single
    }

    public enum LoadOnDemandMode
    {
        Automatic,
        Manual
    }

    [ContentProperty("View")]
    public class ListViewTemplateCell : BindableObject
    {
        public View View { get; set; }
    }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs
    {
    }

    public class PropertyGroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    /// <summary>What a group header is bound to.</summary>
    public class GroupHeaderContext
    {
        public GroupHeaderContext(object key)
        {
            Key = key;
        }

        public object Key { get; }
    }

    /// <summary>Items that fetch their next part themselves when the list asks for more.</summary>
    public class ListViewLoadOnDemandCollection : ObservableCollection<object>
    {
        readonly Func<CancellationToken, IEnumerable> action;

        public ListViewLoadOnDemandCollection(Func<CancellationToken, IEnumerable> action)
        {
            this.action = action;
        }

        internal async Task LoadMore()
        {
            var items = await Task.Run(() => action(CancellationToken.None));
            foreach (var item in items ?? new object[0])
            {
                Add(item);
            }
        }
    }
}

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// The border properties are only stored; nothing draws a border or rounds corners here, unlike
    /// Telerik's RadBorder, which renders them around its content.
    /// </summary>
    public class RadBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), Color.Default);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    /// <summary>A Forms CheckBox (the user checks it by setting IsChecked) that also reports IsCheckedChanged.</summary>
    public class RadCheckBox : Xamarin.Forms.CheckBox
    {
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(RadCheckBox), Color.Default);
        public static readonly BindableProperty UncheckedColorProperty = BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(RadCheckBox), Color.Default);
        public static readonly BindableProperty IndeterminateColorProperty = BindableProperty.Create(nameof(IndeterminateColor), typeof(Color), typeof(RadCheckBox), Color.Default);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(RadCheckBox), 1.0);

        public RadCheckBox()
        {
            // IsChecked is the Forms bool, so NewValue is never null here and IndeterminateColor
            // is never used, unlike Telerik, whose RadCheckBox has a nullable IsChecked with an
            // indeterminate state.
            CheckedChanged += (s, e) => IsCheckedChanged?.Invoke(this, new CheckBox.IsCheckedChangedEventArgs(e.Value));
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UncheckedColor
        {
            get => (Color)GetValue(UncheckedColorProperty);
            set => SetValue(UncheckedColorProperty, value);
        }

        public Color IndeterminateColor
        {
            get => (Color)GetValue(IndeterminateColorProperty);
            set => SetValue(IndeterminateColorProperty, value);
        }

        public double StrokeWidth
        {
            get => (double)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public event EventHandler<CheckBox.IsCheckedChangedEventArgs> IsCheckedChanged;
    }
}

namespace Telerik.XamarinForms.Primitives.CheckBox
{
    public class IsCheckedChangedEventArgs : EventArgs
    {
        public IsCheckedChangedEventArgs(bool? newValue)
        {
            NewValue = newValue;
        }

        public bool? NewValue { get; }
    }
}

namespace Telerik.XamarinForms.Input
{
    public class RadButton : Button
    {
        /// <summary>
        /// BorderThickness is only stored; nothing draws it here, unlike Telerik's RadButton, which
        /// renders a border of that width.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadButton), default(Thickness));

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
    }
}

namespace Telerik.XamarinForms.Input.AutoComplete
{
    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public SuggestionItemSelectedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }
}

namespace Telerik.XamarinForms.Common.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayOptionsAttribute : Attribute
    {
        public string Group { get; set; }
        public int Position { get; set; }
        public int ColumnSpan { get; set; }
        public string Header { get; set; }
        public string PlaceholderText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataSourceKeyAttribute : Attribute
    {
        public DataSourceKeyAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
