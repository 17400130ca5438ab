// Stand-in for Xamarin.Firebase.Iid / Xamarin.Firebase.Messaging and Google Play services base (GoogleApiAvailability).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Firebase.Iid
{
    /// <summary>The app instance's push token, kept on the phone: issued at first use (setting FIREBASE_TOKEN, else a new one).</summary>
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static string TokenFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "firebase-token");

        public string Token
        {
            get
            {
                if (!File.Exists(TokenFile))
                {
                    Refresh(Environment.GetEnvironmentVariable("FIREBASE_TOKEN") ?? Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(TokenFile);
            }
        }

        /// <summary>Firebase issues a new token: the app's service for INSTANCE_ID_EVENT is told.</summary>
        public static void Refresh(string newToken)
        {
            File.WriteAllText(TokenFile, newToken);
            Service.Deliver<FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT", s => s.OnTokenRefresh());
        }
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public class Notification
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }

        readonly Notification notification;

        /// <summary>A message: the keys title and body make its notification part (none without them), the rest its data.</summary>
        public RemoteMessage(IDictionary<string, string> fields)
        {
            Data = fields.Where(f => f.Key != "title" && f.Key != "body").ToDictionary(f => f.Key, f => f.Value);
            if (fields.ContainsKey("title") || fields.ContainsKey("body"))
            {
                fields.TryGetValue("title", out var title);
                fields.TryGetValue("body", out var body);
                notification = new Notification { Title = title, Body = body };
            }
        }

        public string From { get; } = "/topics/waloan";
        public IDictionary<string, string> Data { get; }

        public Notification GetNotification()
        {
            return notification;
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>A message arrives: the app's service for MESSAGING_EVENT receives it.</summary>
        public static void Receive(RemoteMessage message)
        {
            Deliver<FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT", s => s.OnMessageReceived(message));
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>Play services are there unless the setting PLAY_SERVICES is "missing".</summary>
    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return Environment.GetEnvironmentVariable("PLAY_SERVICES") == "missing" ? ConnectionResult.ServiceMissing : ConnectionResult.Success;
        }

        public bool IsUserResolvableError(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceMissing;
        }
    }
}
