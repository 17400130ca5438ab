/*
 * Firebase instance-id service that logs the refreshed token and stores it in App._NOTI_TOKEN, the
 * same static field MainActivity fills at startup.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using Android.Gms.Common;
using Android.OS;
using Xamarin.Forms;
using Android.Support.V4.App;


namespace SellaLor
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            // Read again from FirebaseInstanceId rather than reusing refreshedToken.
            App._NOTI_TOKEN = FirebaseInstanceId.Instance.Token;
            SendRegistrationToServer(refreshedToken);
        }
        void SendRegistrationToServer(string token)
        {
        }
    }
}
