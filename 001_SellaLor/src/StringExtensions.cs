/*
 * Upper-cases a string only when running on Android; other platforms get it back unchanged.
 */
using Xamarin.Forms;

namespace SellaLor {
    public static class StringExtensions {
        public static string CapitalizeForAndroid(this string str) {
            if (Device.OS != TargetPlatform.Android) return str;

            return str.ToUpper();
        }
    }
}
