/*
 * Firebase instance-ID service that reacts to a token refresh by reading the current token and
 * writing it to the debug log.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using Newtonsoft.Json.Linq;
using MvvmCross.Platform;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
	[Service(Exported = true)]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class TelrotecInstanceIDListenerService : FirebaseInstanceIdService
    {
        const string TAG = "dk.telrotec.plugin.pushnotifications";

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;

            // Log
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
        }

        // Hands a token to the IPushNotification implementation resolved from the MvvmCross
        // container so it can register the device.
        private void SendRegistrationToServer(string token)
        {
            // Register Device
            IPushNotification pushNotification = Mvx.Resolve<IPushNotification>();
            pushNotification.RegisterDeviceToken(token);
        }
    }
}
