/*
 * Dependency-service helper whose Show displays a short Android toast using the application
 * context, so no activity is needed.
 */
using Android.App;
using Android.Widget;
[assembly: Xamarin.Forms.Dependency(typeof(SellaLor.Droid.ToastRenderer))]
namespace SellaLor.Droid
{
    public class ToastRenderer : Toast
    {
        public void Show(string Message)
        {
            Android.Widget.Toast.MakeText(Application.Context, Message, ToastLength.Short).Show();
        }
    }
}
