// Stand-in for Xamarin.Essentials: connectivity the device switches, preferences in memory, device platform.
using System;
using System.Collections.Generic;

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

    public static class Preferences
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }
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
