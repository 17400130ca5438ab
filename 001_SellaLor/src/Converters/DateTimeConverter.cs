/*
 * Turns a bound date value into display text for Xamarin.Forms bindings. With no converter
 * parameter, it reformats month/day/year strings. A parameter of "1" to "5" picks one of five
 * other display formats. Text that cannot be parsed is cut at its first space, and an empty result
 * becomes "TBD".
 */
using System;
using System.Globalization;
using ZXing.Rendering;
using Xamarin.Forms;
namespace SellaLor.Converters
{
    class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives an empty string here, which skips both branches and ends as
            // "TBD".
            string strDate = System.Convert.ToString(value);
            if (value != null && !string.IsNullOrEmpty(strDate) && parameter == null)
            {
                try
                {
                    // The exact pattern uses the invariant culture, so "3/7/2021" becomes "Mar 7,
                    // 2021"; a value that also carries a time, such as "3/7/2021 10:00", fails
                    // this match.
                    DateTime dateTime = DateTime.ParseExact(strDate, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    strDate = dateTime.ToString("MMM d, yyyy");
                }
                catch (Exception ex)
                {
                    // On failure only the part before the first space is kept, so "3/7/2021 10:00"
                    // is shown as "3/7/2021".
                    int spaceIndex = strDate.IndexOf(" ");
                    if (spaceIndex > -1)
                        strDate = strDate.Substring(0, spaceIndex);
                }
            }

            if (parameter != null && value != null && !string.IsNullOrEmpty(strDate))
            {
                try
                {
                    // These parses use the current culture rather than the culture argument; a
                    // parameter outside "1" to "5" leaves the raw string unchanged.
                    if (parameter.ToString() == "1")
                    {
                        var date = DateTime.Parse(strDate);
                        strDate = date.ToString("MMMM dd, yyyy");
                    }
                    if (parameter.ToString() == "2")
                    {
                        var date = DateTime.Parse(strDate);
                        strDate = date.ToString("d MMM yyyy");
                    }
                    if (parameter.ToString() == "3")
                    {
                        var date = DateTime.Parse(strDate);
                        // For example, 7 March 2021 at 14:05 gives "7 Mar 2021 2:05 PM" under an
                        // English culture.
                        strDate = date.ToString("d MMM yyyy h:mm tt");
                    }
                    if (parameter.ToString() == "4")
                    {
                        var date = DateTime.Parse(strDate);
                        strDate = date.ToString("dddd, MMM d");
                    }
                    if (parameter.ToString() == "5")
                    {
                        var date = DateTime.Parse(strDate);
                        strDate = date.ToString("d MMM");
                    }
                }
                catch (Exception ex)
                {
                    int spaceIndex = strDate.IndexOf(" ");
                    if (spaceIndex > -1)
                        strDate = strDate.Substring(0, spaceIndex);
                }
            }

            if (string.IsNullOrEmpty(strDate))
                strDate = "TBD";
            return strDate;
        }

        /// <summary>
        /// Edits are never pushed back to the source, since this always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
