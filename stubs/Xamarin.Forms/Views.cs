// Stand-in for Xamarin.Forms layouts and views (no rendering): properties, events, and calls that act as the user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            var c = new ElementCollection<T>(this);
            Children = c;
        }

        public IList<T> Children { get; protected set; }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);
    }

    // A child list that parents what is added to it.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            if (item.Parent == owner)
                item.Parent = null;
        }

        protected override void ClearItems()
        {
            foreach (var i in this.ToList())
                if (i.Parent == owner)
                    i.Parent = null;
            base.ClearItems();
        }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get => Get<StackOrientation>(); set => Set(value); }
        public double Spacing { get => Get(6.0); set => Set(value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public GridLength Width { get => Get(GridLength.Star); set => Set(value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public GridLength Height { get => Get(GridLength.Star); set => Set(value); }
    }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
    {
        public ColumnDefinitionCollection() { }
        public ColumnDefinitionCollection(IEnumerable<ColumnDefinition> items) : base(items) { }
    }

    public sealed class RowDefinitionCollection : List<RowDefinition>
    {
        public RowDefinitionCollection() { }
        public RowDefinitionCollection(IEnumerable<RowDefinition> items) : base(items) { }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);

        public Grid() { Children = new GridChildren(this); }

        public ColumnDefinitionCollection ColumnDefinitions { get => Get<ColumnDefinitionCollection>() ?? (ColumnDefinitions = new ColumnDefinitionCollection()); set => Set(value); }
        public RowDefinitionCollection RowDefinitions { get => Get<RowDefinitionCollection>() ?? (RowDefinitions = new RowDefinitionCollection()); set => Set(value); }
        public double RowSpacing { get => Get(6.0); set => Set(value); }
        public double ColumnSpacing { get => Get(6.0); set => Set(value); }
        public new IGridList<View> Children { get => (IGridList<View>)base.Children; private set => base.Children = value; }

        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
        }

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Element owner) : base(owner) { }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);

        public static void SetLayoutBounds(BindableObject b, Rectangle bounds) => b.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject b, AbsoluteLayoutFlags flags) => b.SetValue(LayoutFlagsProperty, flags);
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new Element[] { Content }.Where(c => c != null));
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Frame), Color.Default);
        public Frame() { Padding = 20; }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color OutlineColor { get => BorderColor; set => BorderColor = value; }
        public float CornerRadius { get => Get(-1f); set => Set(value); }
        public bool HasShadow { get => Get(true); set => Set(value); }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => Get<ScrollOrientation>(); set => Set(value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => Get<ScrollBarVisibility>(); set => Set(value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => Get<ScrollBarVisibility>(); set => Set(value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(new Element[] { Content }.Where(c => c != null));
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 14.0);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public Font Font { get => Get<Font>(); set { Set(value); FontSize = value.FontSize; FontAttributes = value.FontAttributes; if (value.FontFamily != null) FontFamily = value.FontFamily; } }
        public FormattedString FormattedText { get => Get<FormattedString>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public TextAlignment VerticalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public LineBreakMode LineBreakMode { get => Get(LineBreakMode.WordWrap); set => Set(value); }
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Span : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(Button), -1.0);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Button));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int CornerRadius { get => Get(-1); set => Set(value); }
        public int BorderRadius { get => CornerRadius; set => CornerRadius = value; }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public Font Font { get => Get<Font>(); set { Set(value); FontSize = value.FontSize; FontAttributes = value.FontAttributes; } }
        public ImageSource ImageSource { get => Get<ImageSource>(); set => Set(value); }
        public FileImageSource Image { get => ImageSource as FileImageSource; set => ImageSource = value; }
        public ButtonContentLayout ContentLayout { get => Get<ButtonContentLayout>(); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        public event EventHandler Clicked;
        public event EventHandler Pressed;

        // The user taps the button.
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            // Xamarin.Forms SendClicked runs the command first and then raises Clicked, and
            // Pressed comes only from SendPressed. This stub raises Pressed, then Clicked, then
            // runs Command, so handlers see a different order.
            Pressed?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            // IsEnabled is not tied to Command.CanExecute here, so CanExecute is only checked at
            // the tap. Xamarin.Forms keeps the button disabled while CanExecute is false and
            // re-reads it on CanExecuteChanged.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        public sealed class ButtonContentLayout
        {
            public enum ImagePosition { Left, Top, Right, Bottom }
            public ButtonContentLayout(ImagePosition position, double spacing) { Position = position; Spacing = spacing; }
            public ImagePosition Position { get; }
            public double Spacing { get; }

            public static ButtonContentLayout Parse(string s)
            {
                var p = s.Split(',');
                return new ButtonContentLayout((ImagePosition)Enum.Parse(typeof(ImagePosition), p[0].Trim(), true), p.Length > 1 ? double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture) : 10);
            }
        }
    }


    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    // Entry and Editor: setting Text (from code or the user) raises TextChanged.
    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(InputView));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value); }
        public int MaxLength { get => Get(int.MaxValue); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>
        /// Nothing in this stub raises Completed. In Xamarin.Forms, Entry and Editor raise it when
        /// the user finishes editing.
        /// </summary>
        public event EventHandler Completed;

    }

    public class Entry : InputView
    {
        public new static readonly BindableProperty TextProperty = InputView.TextProperty;
        public new static readonly BindableProperty TextColorProperty = InputView.TextColorProperty;
        public bool IsPassword { get => Get<bool>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
    }

    public class Editor : InputView
    {
        public new static readonly BindableProperty TextProperty = InputView.TextProperty;
        public new static readonly BindableProperty TextColorProperty = InputView.TextColorProperty;
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => Get<Aspect>(); set => Set(value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(BoxView), Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => Get<CornerRadius>(); set => Set(value); }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) { TopLeft = TopRight = BottomLeft = BottomRight = uniformRadius; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
        /// <summary>
        /// Only the first comma-separated value is used, for all four corners, so "1,2,3,4" gives a
        /// radius of 1 everywhere. Xamarin.Forms's converter gives each corner its own value.
        /// </summary>
        public static CornerRadius Parse(string s) => new CornerRadius(double.Parse(s.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture));
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(ActivityIndicator), Color.Default);
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create("IsRunning", typeof(bool), typeof(ActivityIndicator), false);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    // Setting IsToggled (as the user does) raises Toggled.
    public class Slider : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(Slider), 0d, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Max(((Slider)b).Minimum, Math.Min(((Slider)b).Maximum, (double)v)),
            propertyChanged: (b, o, n) => ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)));
        /// <summary>
        /// Minimum and Maximum are plain values here. Changing them neither checks that Minimum is
        /// below Maximum nor pulls Value back into range, both of which Xamarin.Forms does. Value
        /// is clamped only when it is set.
        /// </summary>
        public double Minimum { get => Get<double>(); set => Set(value); }
        public double Maximum { get => Get(1d); set => Set(value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => Get<Color>(); set => Set(value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    // Setting SelectedIndex (as the user does) updates SelectedItem and raises SelectedIndexChanged.
    public class Picker : View
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).IndexChanged(), coerceValue: (b, v) => Math.Max(-1, Math.Min((int)v, ((Picker)b).Count - 1)));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).ItemChanged(n));
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(Picker), null,
            propertyChanged: (b, o, n) => ((Picker)b).SourceChanged((IList)o, (IList)n));
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Picker), Color.Default);

        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => { if (ItemsSource == null) ClampIndex(); };
            Items = items;
        }

        /// <summary>
        /// Items stays independent of ItemsSource in this stub; DisplayedItems gives the shown
        /// texts instead. Xamarin.Forms refills Items with the display text of each ItemsSource
        /// entry whenever ItemsSource is set.
        /// </summary>
        public IList<string> Items { get; }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public BindingBase ItemDisplayBinding { get; set; }
        public event EventHandler SelectedIndexChanged;

        // The texts shown in the list.
        public IList<string> DisplayedItems => ItemsSource == null ? Items.ToList() : ItemsSource.Cast<object>().Select(Display).ToList();

        string Display(object item)
        {
            if (item == null)
                return "";
            if (ItemDisplayBinding is Binding b && !string.IsNullOrEmpty(b.Path) && b.Path != ".")
            {
                var probe = new Label { BindingContext = item };
                probe.SetBinding(Label.TextProperty, new Binding(b.Path, BindingMode.OneWay, b.Converter, b.ConverterParameter, b.StringFormat));
                return probe.Text;
            }
            return item.ToString();
        }

        int Count => ItemsSource?.Count ?? Items.Count;

        void ClampIndex()
        {
            if (SelectedIndex >= Count)
                SelectedIndex = Count - 1;
        }

        void IndexChanged()
        {
            int i = SelectedIndex;
            var item = i < 0 || i >= Count ? null : ItemsSource != null ? ItemsSource[i] : Items[i];
            SetValue(SelectedItemProperty, item);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void ItemChanged(object item)
        {
            int i = ItemsSource != null ? ItemsSource.IndexOf(item) : item == null ? -1 : Items.IndexOf(item.ToString());
            if (i != SelectedIndex)
                SelectedIndex = i;
        }

        void SourceChanged(IList old, IList now)
        {
            if (old is INotifyCollectionChanged o)
                o.CollectionChanged -= OnSourceCollectionChanged;
            if (now is INotifyCollectionChanged n)
                n.CollectionChanged += OnSourceCollectionChanged;
            SelectedIndex = -1;
            if (SelectedItem != null && now != null && now.Contains(SelectedItem))
                ItemChanged(SelectedItem);
            else
                SelectedItem = null;
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ClampIndex();
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    // Setting Date (as the user does) raises DateSelected.
    public class DatePicker : View
    {
        /// <summary>
        /// The default DateTime.Today is fixed when the type is first used, so in a run past
        /// midnight new pickers start on the earlier day. Set dates are only cut to midnight.
        /// Xamarin.Forms computes Today per picker and also clamps dates to MinimumDate and
        /// MaximumDate.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
            coerceValue: (b, v) => ((DateTime)v).Date);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get => Get("d"); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public double FontSize { get => Get(14.0); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }
}
