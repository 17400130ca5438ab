// Stand-in for the Android platform parts of Plugin.CurrentActivity, Plugin.Permissions, Rg.Plugins.Popup, FFImageLoading.Forms and PanCardView.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        Activity activity;

        /// <summary>The activity on top of the task (the one given to Init until then).</summary>
        public Activity Activity => ActivityTask.Top ?? activity;

        public void Init(Activity activity, Bundle bundle)
        {
            this.activity = activity;
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Results of requests made through ActivityCompat; the plugin's own requests are answered by its stand-in.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing in this stub; the real Init sets up the popup platform for the activity.
        /// </summary>
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace PanCardView.Droid
{
    public static class CardsViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}
