using System.Linq;
using Xamarin.Forms;

namespace SellaLor.Util
{
    public class CustomPicker : Picker
    {
    }

    // label showing a fixed number of lines (-1: as many as the text needs), see the Android renderer
    public class MultiLineLabel : Label
    {
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines), typeof(int), typeof(MultiLineLabel), -1);

        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }
    }

    public class HyperlinkLabel : Label
    {
        // "True" underlines the text
        public string IsUnderline { get; set; }
    }

    // entry whose number the Android renderer shows with thousands separators
    public class FormattedNumberEntry : Entry
    {
        public bool ShouldReactToTextChanges { get; set; } = true;

        // the number in a text, ignoring everything but its digits
        public static decimal DumbParse(string text)
        {
            // A failed parse leaves 0. Null, "", text without digits, and a digit run beyond
            // decimal's range all give 0. For example, "1,500,000 Ks" gives 1500000, and "-12.5"
            // gives 125.
            decimal.TryParse(new string((text ?? "").Where(char.IsDigit).ToArray()), out decimal number);
            return number;
        }
    }
}
