/*
 * Android implementation of IDeviceInfo, registered with the Xamarin.Forms DependencyService.
 * GetIdentifier joins the device ids of slots 0 and 1 and the build serial with dashes. Each part
 * is read in its own try, so one failure leaves only that part empty. The permission methods index
 * the same six-entry permission array and, on API 23 and above, check or request that entry
 * against the current activity.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using Android.Widget;
using SellaLor;
using SellaLor.Services;

using Xamarin.Forms;
[assembly: Dependency(typeof(SellaLor.Services.DeviceInfoService))]

namespace SellaLor.Services
{
    public class DeviceInfoService : IDeviceInfo
    {

        string IDeviceInfo.GetIdentifier()
        {
            string phoneNo = "";
            try
            {
                TelephonyManager telephoneManager = (TelephonyManager)Xamarin.Forms.Forms.Context.GetSystemService(Context.TelephonyService);

                string imei = "";
                string imsi = "";
                string id = "";

                try
                {
                    // GetDeviceId with a slot needs API 23 and the READ_PHONE_STATE permission; if
                    // it throws, the part stays empty.
                    imei = telephoneManager.GetDeviceId(0);
                }
                catch (Exception e)
                {
                    System.Console.Write(e.Message);
                }

                try
                {
                    // Falls back to the slot-less DeviceId only when slot 0 gave an empty string.
                    // A null result from slot 0 skips the fallback.
                    if (imei == "")
                        imei = telephoneManager.DeviceId;
                }
                catch (Exception e)
                {
                    System.Console.Write(e.Message);
                }

                try
                {
                    imsi = telephoneManager.GetDeviceId(1);
                }
                catch (Exception e)
                {
                    System.Console.Write(e.Message);
                }

                try
                {
                    id = Build.Serial;
                }
                catch (Exception e)
                {
                    System.Console.Write(e.Message);
                }

                // Example: ids "A" and "B" with serial "S" give "A-B-S". If every read fails or
                // returns null, the result is "--".
                phoneNo = imei + "-" + imsi + "-" + id;

                return phoneNo;

            }
            catch (Exception ex)
            {
                // Only a failure outside the inner try blocks reaches here, and its exception
                // message is returned in place of an identifier.
                return ex.Message;
            }

        }

        bool IDeviceInfo.CheckAndroidPermission(int permissionIndex)
        {
            // Runtime permissions start at API 23, so older versions report the permission as
            // granted without checking.
            if ((int)Build.VERSION.SdkInt > 22)
            {
                // Index map: 0 coarse location, 1 fine location, 2 camera, 3 read phone state, 4
                // write storage, 5 read storage. An index outside 0 to 5 throws
                // IndexOutOfRangeException.
                string[] permissions = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage };
                if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, permissions[permissionIndex]) != Android.Content.PM.Permission.Granted)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // you have permission go ahead
                return true;
            }
        }

        bool IDeviceInfo.RequestAndroidPermission(int permissionIndex)
        {
            if ((int)Build.VERSION.SdkInt > 22)
            {
                string[] permissions = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage };
                Android.Content.PM.Permission permisionStatus = Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, permissions[permissionIndex]);
                if (permisionStatus != Android.Content.PM.Permission.Granted)
                {
                    // Requests the whole array, not only the indexed entry, with permissionIndex
                    // as the request code. Results come back through the current activity's
                    // OnRequestPermissionsResult, which MainActivity forwards to the permissions
                    // plugin.
                    Android.Support.V4.App.ActivityCompat.RequestPermissions(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, permissions, permissionIndex);
                }
                else
                {
                    // you have permission go ahead
                    return true;
                }
            }

            // Reached when a request was just started or the API is below 23; in either case false
            // is returned and the grant is not yet known.
            return false;
        }


    }
}
