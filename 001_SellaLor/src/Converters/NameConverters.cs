/*
 * Binding converters that turn a name into avatar initials and a fixed avatar colour. Both treat
 * null as an empty name, and both throw on ConvertBack.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SellaLor.Converters
{
    // "Aung Kyaw Moe" -> "AK"
    public class NameToAbbreviationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = (value?.ToString() ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Example: "  aung  kyaw moe" splits into three words once empty entries are dropped,
            // giving "AK"; a blank or null name gives an empty string.
            return string.Concat(words.Take(2).Select(w => char.ToUpperInvariant(w[0])));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    // the same name always gets the same colour
    public class NameToColorConverter : IValueConverter
    {
        static readonly Color[] Colors = { Color.FromHex("#1565C0"), Color.FromHex("#2E7D32"), Color.FromHex("#C62828"), Color.FromHex("#6A1B9A"), Color.FromHex("#EF6C00") };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int sum = (value?.ToString() ?? "").Sum(c => (int)c);
            // The sum of the UTF-16 code units picks the colour: "AB" gives 65 + 66 = 131, and 131
            // % 5 = 1 selects the second colour. An empty name gets the first colour.
            return Colors[sum % Colors.Length];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
