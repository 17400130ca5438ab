// Stand-in for Xamarin.Android's Android.App: activities and services with their lifecycle on one task, pending intents, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        /// <summary>The app's assemblies: those built against this stand-in.</summary>
        internal static IEnumerable<Assembly> AppAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == typeof(Application).Assembly.GetName().Name));
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                ActivityTask.Remove(this);
            }
        }

        internal void Create() { OnCreate(null); OnStart(); OnResume(); }
        internal void Show() { OnStart(); OnResume(); }
        internal void Pause() { OnPause(); }
        internal void Stop() { OnStop(); }
        /// <summary>
        /// Android calls only onDestroy on an activity that is already stopped, and it resumes the
        /// activity below before stopping and destroying a finished top activity. This stub calls
        /// OnStop again here, and Remove destroys the finished activity before Show starts the next
        /// one, without any restart call.
        /// </summary>
        internal void Destroy() { OnStop(); OnDestroy(); }
        internal void NewIntent(Intent intent) { OnPause(); OnNewIntent(intent); OnResume(); }
    }

    /// <summary>The app's one task: the activity stack, started on the UI loop as Android does after the caller returns.</summary>
    public static class ActivityTask
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Top => stack.LastOrDefault();

        internal static void Start(Intent intent)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Launch(intent));
        }

        static void Launch(Intent intent)
        {
            var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var existing = stack.LastOrDefault(a => a.GetType() == intent.Component);
            // Only the launch mode and the SingleTop flag are checked. ClearTop and NewTask are
            // ignored, and SingleInstance acts like Multiple, unlike Android, where ClearTop
            // finishes the activities above an existing instance.
            bool reuse = existing != null && (attribute.LaunchMode == LaunchMode.SingleTask
                || (existing == Top && (attribute.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop))));
            if (reuse)
            {
                while (Top != existing)
                {
                    Top.Finish();
                }
                existing.NewIntent(intent);
                return;
            }
            var previous = Top;
            previous?.Pause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            stack.Add(activity);
            activity.Create();
            if (previous != null)
            {
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.Finish();
                }
                else
                {
                    previous.Stop();
                }
            }
        }

        internal static void Remove(Activity activity)
        {
            bool wasTop = activity == Top;
            if (wasTop)
            {
                activity.Pause();
            }
            stack.Remove(activity);
            activity.Destroy();
            if (wasTop && Top != null)
            {
                Top.Show();
            }
        }
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }

        /// <summary>Android's delivery of an intent with the given action to the app's service that filters it.</summary>
        internal static void Deliver<T>(string action, Action<T> call) where T : Service
        {
            var type = Application.AppAssemblies().SelectMany(a => a.GetTypes()).First(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
            var service = (T)Activator.CreateInstance(type);
            service.OnCreate();
            call(service);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000
    }

    public class PendingIntent
    {
        readonly Context context;
        readonly Intent intent;
        readonly PendingIntentFlags flags;
        bool sent;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            this.intent = intent;
            this.flags = flags;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // requestCode and flags such as UpdateCurrent play no part in the match, and each call
            // gives a new object; Android returns the existing PendingIntent for an equal intent
            // and request code.
            return new PendingIntent(context, intent, flags);
        }

        public void Send()
        {
            if (sent && flags.HasFlag(PendingIntentFlags.OneShot))
            {
                // Android throws PendingIntent.CanceledException here, not
                // InvalidOperationException.
                throw new InvalidOperationException("PendingIntent was canceled");
            }
            sent = true;
            context.StartActivity(intent);
        }
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        public int Id { get; internal set; }
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    /// <summary>The device's status bar: keeps the channels and the posted notifications.</summary>
    public class NotificationManager
    {
        internal static readonly NotificationManager Current = new NotificationManager();

        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();
        public List<Notification> Notifications { get; } = new List<Notification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            // The channel id is not checked. Android 8 and later drop a notification whose channel
            // was never created; this stub posts it anyway.
            Cancel(id);
            notification.Id = id;
            Notifications.Add(notification);
        }

        public void Cancel(int id)
        {
            Notifications.RemoveAll(n => n.Id == id);
        }

        /// <summary>The user taps the newest notification: its content intent is sent; auto-cancel removes it.</summary>
        public void OpenNewest()
        {
            var notification = Notifications.Last();
            if (notification.AutoCancel)
            {
                Cancel(notification.Id);
            }
            notification.ContentIntent?.Send();
        }
    }
}
