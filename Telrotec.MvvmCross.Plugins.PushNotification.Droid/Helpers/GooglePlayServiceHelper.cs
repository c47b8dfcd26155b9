/*
 * Checks that Google Play services are usable on the device, using the given activity as the host
 * for any UI. When the check fails, a user-resolvable error shows the Play services error dialog
 * and any other error finishes the activity. In both failure cases the caller gets false and
 * should not go on to token registration.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public static class GooglePlayServiceHelper
    {
        /// <summary>
        /// Request code handed to the Play services error dialog, under which the dialog's result
        /// comes back to the activity.
        /// </summary>
        private const int PLAY_SERVICES_RESOLUTION_REQUEST = 9000;

        public static bool CheckDeviceForPlayServices(Activity ctx)
        {
            // With no activity there is nothing to show a dialog on, so a missing top activity
            // simply reports failure.
            if (ctx == null) return false;

            var api = GoogleApiAvailability.Instance;
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(ctx);
            if (resultCode != ConnectionResult.Success)
            {
                if (api.IsUserResolvableError(resultCode))
                {
                    api.GetErrorDialog(ctx, resultCode, PLAY_SERVICES_RESOLUTION_REQUEST).Show();
                }
                else
                {
                    // The error cannot be fixed by the user, so the hosting activity is closed
                    // rather than left running without Play services.
                    ctx.Finish();
                }
                return false;
            }
            return true;
        }

        private static int GetAppVersion(Context context)
        {
            try
            {
                // Flags 0 asks only for basic package info, which is enough to read the version
                // code.
                var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                return packageInfo.VersionCode;
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException e)
            {
                throw new global::Android.Util.AndroidRuntimeException("Could not get package name: " + e);
            }
        }
    }
}
