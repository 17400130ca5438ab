/*
 * Firebase messaging service that turns each incoming message into a local notification. The title
 * and body, or empty strings, go into the notification, and every data pair goes as an extra on an
 * intent for MainActivity, which reads page_name and ZALMENIXLoanID. The text is shown unchanged
 * when isZawGyi equals "unicode"; otherwise it is passed through Converter.Uni2ZG.
 */
using System;
using System.Collections.Generic;
using SellaLor.Converters;
using SellaLor.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;


namespace SellaLor.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Read once per service instance, from GlobalFunction.isZawGyi.
        String isZawGyi = GlobalFunction.isZawGyi;
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            // A data-only message has no notification part, so both texts fall back to empty
            // strings.
            var body = message.GetNotification()?.Body ?? "";
            var title = message.GetNotification()?.Title ?? "";

            Log.Debug(TAG, "Notification Message Body: " + body);
            base.OnMessageReceived(message);
            SendNotification(title, body,message.Data);
        }
       
        void SendNotification(String titlemessage, string messageBody, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // Together with MainActivity's SingleTask mode, an open activity receives this intent
            // through OnNewIntent instead of a new instance being started.
            intent.AddFlags(ActivityFlags.SingleTop);
            foreach (string key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // Post-increment: the first notification uses id 0 and leaves the counter at 1. The
            // same id serves as the pending-intent request code and the notification id, so each
            // notification keeps its own extras and none replaces another.
            Int32 lastNotiID = MainActivity._NOTI_ID++;
            intent.PutExtra("uniqueNotificationID", lastNotiID);
            // Set immediately, before any tap. The value is null when the data lacked that key.
            // Extras is not null here because uniqueNotificationID was just added.
            App._MFILOAN_ID = intent.Extras.GetString("ZALMENIXLoanID");


            // OneShot lets the pending intent fire only once. UpdateCurrent replaces the extras of
            // a matching existing pending intent.
            var pendingIntent = PendingIntent.GetActivity(this, lastNotiID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            string strDisplayTitle = "";
            string strDisplayMessage = "";
            if(isZawGyi=="unicode")
            {
                strDisplayTitle = titlemessage;
                strDisplayMessage = messageBody;
            }
            else
            {
                strDisplayTitle = Converter.Uni2ZG(titlemessage);
                strDisplayMessage = Converter.Uni2ZG(messageBody);
            }
            var MyBitmap = Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Drawable.logo);

            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                                      .SetSmallIcon(Resource.Drawable.logo)
                                      .SetContentTitle(strDisplayTitle)
                                      .SetContentText(strDisplayMessage)
                                      .SetStyle(new NotificationCompat.BigTextStyle().BigText(strDisplayMessage))
                                      .SetAutoCancel(true)
                                      .SetContentIntent(pendingIntent);


            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(lastNotiID, notificationBuilder.Build());
        }
    }
}
