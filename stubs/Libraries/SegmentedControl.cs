// Stand-in for SegmentedControl.FormsPlugin: a row of options of which one is selected, kept as a Forms Picker (the user picks an option); a change raises ValueChanged.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
    public class SegmentedControlOption : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
    }

    public class SegmentedControl : Picker
    {
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedControl), Color.Default);
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.Create(nameof(DisabledColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public SegmentedControl()
        {
            var options = new ObservableCollection<SegmentedControlOption>();
            options.CollectionChanged += (s, e) =>
            {
                // An option's Text is copied once, when it is added; later changes to Text and
                // removed options do not update Items.
                foreach (SegmentedControlOption option in e.NewItems ?? new SegmentedControlOption[0])
                {
                    Items.Add(option.Text);
                }
                if (SelectedIndex < 0 && Items.Count > 0)
                {
                    // The plugin's SelectedSegment starts at 0: showing the first option is no change.
                    firstShown = true;
                    SelectedIndex = 0;
                    firstShown = false;
                }
            };
            Children = options;
            SelectedIndexChanged += (s, e) => { if (!firstShown) ValueChanged?.Invoke(this, new ValueChangedEventArgs()); };
        }

        bool firstShown;

        public IList<SegmentedControlOption> Children { get; }

        /// <summary>Index of the selected option (the Picker's SelectedIndex).</summary>
        public int SelectedSegment
        {
            get => SelectedIndex;
            set => SelectedIndex = value;
        }

        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        public Color DisabledColor
        {
            get => (Color)GetValue(DisabledColorProperty);
            set => SetValue(DisabledColorProperty, value);
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }
}
