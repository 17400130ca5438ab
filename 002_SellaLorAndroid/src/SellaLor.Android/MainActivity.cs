/*
 * Main Xamarin.Forms activity. On creation it sets the bar layouts, initializes the popup,
 * current-activity, Forms, image and card libraries, and stores the Firebase token and
 * notification extras in static App fields. It then ensures the notification channel, checks for
 * Play services and loads App. OnStart and OnResume repeat the channel and extras steps.
 * OnNewIntent turns a notification's page_name extra into a page and pushes it, and permission
 * results are forwarded to the permissions plugin.
 */
using System;

using Android.App;
using Android.Content;
using Xamarin.Forms;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using System.Globalization;
using System.Threading;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using FFImageLoading.Forms.Platform;
using Android.Support.V4.Content;
using Android.Gms.Common;
using PanCardView.Droid;

namespace SellaLor.Droid
{
    [Activity(Label = "SellaLor", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity 
    {
        const string TAG = "MainActivity";
        /// <summary>
        /// Channel id shared with MyFirebaseMessagingService, which builds its notifications on
        /// this channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "waloan_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        /// <summary>
        /// Incremented by MyFirebaseMessagingService so that each notification and its pending
        /// intent get a distinct id; it restarts at 0 with the process.
        /// </summary>
        internal static int _NOTI_ID = 0;

        protected override void OnCreate(Bundle bundle)
        {
            // Assigned ahead of base.OnCreate and LoadApplication so the layouts are in place when
            // Forms builds its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            base.OnCreate(bundle);

            Popup.Init(this, bundle);

            CrossCurrentActivity.Current.Init(this, bundle);
            
            Xamarin.Forms.Forms.Init(this, bundle);
            CachedImageRenderer.Init(false);
            CardsViewRenderer.Preserve();
            
            Android.Util.Log.Debug(TAG, "InstanceID token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);

            App._NOTI_TOKEN = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            // Set to empty strings first so that no stale values remain when the launch intent
            // carries no extras. GetString yields null for a missing key.
            App._PAGE = "";
            App._MFILOAN_ID = "";

            if (Intent.Extras != null)
            {
                App._PAGE = Intent.Extras.GetString("page_name");
                App._MFILOAN_ID = Intent.Extras.GetString("ZALMENIXLoanID");
            }
            // Channel creation is repeated in OnStart and OnResume. Creating a channel whose id
            // already exists does not add a second one.
            CreateNotificationChannel();
            // The result is ignored here. Only an error the user cannot resolve calls Finish.
            IsPlayServicesAvailable();

            LoadApplication(new App());




        }
        protected override void OnStart()
        {
            CreateNotificationChannel();
            base.OnStart();
            if (Intent.Extras != null)
            {
                App._PAGE = Intent.Extras.GetString("page_name");
                App._MFILOAN_ID = Intent.Extras.GetString("ZALMENIXLoanID");
            }
        }
        protected override void OnResume()
        {
            CreateNotificationChannel();
            base.OnResume();
            if (Intent.Extras != null)
            {
                App._PAGE = Intent.Extras.GetString("page_name");
                App._MFILOAN_ID = Intent.Extras.GetString("ZALMENIXLoanID");
            }
            try
            {
                // Forces en-US formatting on the UI thread at every resume, which fixes the
                // separators used by number formatting.
                CultureInfo ci = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = ci;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }
        void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26, so older versions skip this.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "WaLoan Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        public bool IsPlayServicesAvailable()
        {
            // Returns true only for ConnectionResult.Success. A resolvable error returns false but
            // keeps the activity open.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    this.Finish();
                }

                return false;
            }
            else
            {
                return true;
            }
        }

     
        /// <summary>
        /// With LaunchMode SingleTask, a tapped notification for an already running activity
        /// arrives here rather than in OnCreate.
        /// </summary>
        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent.Extras != null)
            {
                string page = intent.Extras.GetString("page_name");               
                App._MFILOAN_ID = intent.Extras.GetString("ZALMENIXLoanID");
                try
                {
                    // page_name must name a type in the SellaLor assembly that has a constructor
                    // taking one string, and it receives an empty string. Any failure is caught
                    // and nothing is pushed, including an unknown type (GetType returns null) or a
                    // MainPage that is not a RootPage.
                    Type pageType = Type.GetType(page + ",SellaLor");
                    Page obj = Activator.CreateInstance(pageType, new System.Object[] { "" }) as Page;
                    Page currentPage = (Xamarin.Forms.Application.Current.MainPage as SellaLor.Pages.RootPage).CurrentPage;
                    // The page is pushed on the navigation stack of RootPage's CurrentPage, so it
                    // appears over whatever page is showing.
                    await currentPage.Navigation.PushAsync(obj);
                }
                catch (Exception)
                {

                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {          
            // Forwarded so the permissions plugin can complete the request it is awaiting.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

}
