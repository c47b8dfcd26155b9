/*
 * Takes the device identifier reported by push registration and stores it in settings under
 * "DeviceToken", the key DeviceTokenService later reads.
 */
using Telrotec.MvvmCross.Plugins.PushNotification;
using MvvmCross.Platform;
using Telrotec.Settings.Core;

namespace Alnotor.Core
{
    public class PushNotificationDidRegisterDeviceGuidHandler
        : IPushNotificationDidRegisterDeviceGuidHandler
    {
        public PushNotificationDidRegisterDeviceGuidHandler()
        { }

        public void DidRegisterDeviceGuid(string deviceGuid)
        {
            var settings = Mvx.Resolve<ISettings>();
            settings.Set("DeviceToken", deviceGuid);
        }
    }
}
