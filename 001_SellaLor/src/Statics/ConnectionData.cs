/*
 * Reports whether the device has full internet access as Xamarin.Essentials sees it; constrained,
 * local-only or unknown access counts as none.
 */
using Xamarin.Essentials;

namespace SellaLor.Statics
{
    public static class ConnectionData
    {
        public static bool HasInternetConnection
        {
            get { return Connectivity.NetworkAccess == NetworkAccess.Internet; }
        }
    }
}
