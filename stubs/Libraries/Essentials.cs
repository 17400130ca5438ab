// Stand-in for Xamarin.Essentials: connectivity the device switches, device platform.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>Internet unless the device says `network off`, which sets it to None.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public enum DevicePlatform
    {
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    /// <summary>The app imports it with `using static`; it calls none of its members.</summary>
    public static class Permissions
    {
    }
}
