// Stand-in for Xamarin.Android's Android.Content, Android.OS, Android.Content.PM and Android.Manifest: contexts, intents with extras, bundles, build info, permissions.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";

        public Resources Resources { get; } = new Resources();

        public virtual object GetSystemService(string name)
        {
            // Names other than these two give null in this stub, and each telephony request gives
            // a new TelephonyManager; Android serves many more services.
            return name == NotificationService ? NotificationManager.Current
                : name == TelephonyService ? (object)new Android.Telephony.TelephonyManager() : null;
        }

        public void StartActivity(Type activityType)
        {
            StartActivity(new Intent(this, activityType));
        }

        public void StartActivity(Intent intent)
        {
            // Android refuses to start an activity from a non-activity context without NewTask;
            // this stub checks no flags.
            ActivityTask.Start(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        ClearTop = 0x4000000
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, int value)
        {
            return Put(name, value);
        }

        Intent Put(string name, object value)
        {
            Extras = Extras ?? new Android.OS.Bundle();
            Extras.Values[name] = value;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public string GetString(string key)
        {
            return Values.TryGetValue(key, out var value) ? value as string : null;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        O = 26,
        P = 28
    }

    public static class Build
    {
        /// <summary>The device's serial number; setting ANDROID_SERIAL.</summary>
        public static string Serial => Environment.GetEnvironmentVariable("ANDROID_SERIAL") ?? "R58M12ABCDE";

        public static class VERSION
        {
            /// <summary>The device's API level; setting ANDROID_SDK_INT.</summary>
            public static BuildVersionCodes SdkInt { get; set; } =
                (BuildVersionCodes)int.Parse(Environment.GetEnvironmentVariable("ANDROID_SDK_INT") ?? "28");
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}
