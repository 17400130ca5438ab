/*
 * Launcher activity shown with the splash theme. It blocks for one second, starts MainActivity,
 * then initializes Forms with the CollectionView_Experimental flag. NoHistory removes it from the
 * back stack once it is left.
 */
using Android.App;
using Android.Content;

using Android.OS;
using Android.Support.V4.Content;
using Android.Content.PM;



namespace SellaLor
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            System.Threading.Thread.Sleep(1000);
            StartActivity(typeof(Droid.MainActivity));

            // Flags must be set before Forms.Init to take effect.
            Xamarin.Forms.Forms.SetFlags("CollectionView_Experimental");
            Xamarin.Forms.Forms.Init(this, bundle);
        }

    }
}
