/*
 * Maps a menu item's type string to the icon image shown for it. It picks a bare image file name
 * on most platforms and a path under Assets when running on UWP. Unknown types and non-string
 * values get an empty string, so the binding shows no image.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace SellaLor.Converters
{
    public class MenuItemTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value;
            // Read on each call; every case below uses this flag to pick one of its two names.
            var isPlatformUWP = Device.RuntimePlatform == "UWP";
            // The as-cast yields null for a value that is not a string; null matches no case and
            // reaches the empty-string return.
            switch (type as string)
            {
                case "StationPrice":
                    return !isPlatformUWP
                        ? "Menu_station.png"
                        : "Assets/ic_home.png";
                case "TodayPrice":
                    return !isPlatformUWP
                        ? "Menu_Today.png"
                        : "Assets/ic_home.png";
                case "NearBy":
                    return !isPlatformUWP
                        ? "Menu_NearBy.png"
                        : "Assets/ic_bed.png";
                case "FindByLocation":
                    return !isPlatformUWP
                        ? "Menu_Location.png"
                        : "Assets/ic_key.png";
                case "News":
                    return !isPlatformUWP
                        ? "Menu_News.png"
                        : "Assets/ic_beach.png";
                case "FeedBack":
                    return !isPlatformUWP
                        ? "Menu_Feedback.png"
                        : "Assets/ic_bot.png";
                // ContactUs and every type after it share one UWP image, as do StationPrice and
                // TodayPrice, so these get distinct icons only off UWP.
                case "ContactUs":
                    return !isPlatformUWP
                        ? "Menu_Contactus.png"
                        : "Assets/ic_logout.png";
                case "Share":
                    return !isPlatformUWP
                        ? "Menu_Share.png"
                        : "Assets/ic_logout.png";
                case "Notifications":
                    return !isPlatformUWP
                        ? "Menu_Bell.png"
                        : "Assets/ic_logout.png";
                case "RateApp":
                    return !isPlatformUWP
                        ? "Menu_Rating.png"
                        : "Assets/ic_logout.png";
                case "FontSetting":
                    return !isPlatformUWP
                        ? "Menu_Font.png"
                        : "Assets/ic_logout.png";
            }
            // Reached for any other type, including differently cased names, since the case labels
            // match exactly.
            return string.Empty;
        }

        /// <summary>
        /// Only image names flow out; returning null keeps the binding one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
