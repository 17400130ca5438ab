// Stand-in for the Android support library v4: NotificationCompat, NotificationManagerCompat, ActivityCompat, ContextCompat.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Builds notifications and answers runtime permission requests. Unlike Android,
    /// RequestPermissions grants every asked permission at once, with no dialog, and
    /// CheckSelfPermission reports granted only for permissions requested earlier. SetSmallIcon,
    /// SetStyle and BigText ignore their arguments.
    /// </summary>
    public static class NotificationCompat
    {
        public class Style
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text)
            {
                return this;
            }
        }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager)
        {
            this.manager = manager;
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
        }

        public void Notify(int id, Notification notification)
        {
            manager.Notify(id, notification);
        }
    }

    /// <summary>Runtime permissions: the user allows what the app asks for.</summary>
    public static class ActivityCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Granted.UnionWith(permissions);
            var results = permissions.Select(p => Permission.Granted).ToArray();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Android.Support.V4.App.ActivityCompat.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}
