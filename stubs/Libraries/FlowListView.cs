// Stand-in for DLToolkit.Forms.Controls.FlowListView: a ListView whose rows hold FlowColumnCount items each, made from FlowColumnTemplate.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Each change of FlowItemsSource, FlowColumnCount or FlowColumnTemplate, and each change
    /// inside an observable source, rebuilds ItemsSource as rows of FlowColumnCount items (below 1
    /// counts as 1), regrouping on the main thread when the change comes from off the UI loop. Each
    /// row's cell places one view per item side by side, built from FlowColumnTemplate or, without
    /// one, a Label of the item's text.
    /// </summary>
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).OnFlowItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));
        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).Regroup());
        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).Regroup());

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
        }

        public static void Init()
        {
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        void OnFlowItemsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= OnFlowItemsChanged;
            }
            if (newSource != null)
            {
                newSource.CollectionChanged += OnFlowItemsChanged;
            }
            Regroup();
        }

        void OnFlowItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UiLoop.IsOnLoop)
            {
                Regroup();
            }
            else
            {
                Device.BeginInvokeOnMainThread(Regroup);
            }
        }

        void Regroup()
        {
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var columns = FlowColumnCount < 1 ? 1 : FlowColumnCount;
            ItemsSource = Enumerable.Range(0, (items.Count + columns - 1) / columns)
                .Select(row => items.Skip(row * columns).Take(columns).ToList())
                .ToList();
        }

        /// <summary>One row: the column views of its items side by side.</summary>
        class FlowRowCell : ViewCell
        {
            readonly FlowListView list;

            public FlowRowCell(FlowListView list)
            {
                this.list = list;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                foreach (var item in BindingContext as IEnumerable ?? new object[0])
                {
                    var column = list.FlowColumnTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    column.BindingContext = item;
                    row.Children.Add(column);
                }
                View = row;
            }
        }
    }
}
