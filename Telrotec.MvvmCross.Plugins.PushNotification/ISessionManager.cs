/*
 * Contract for the shared holder of push handlers and the SingleNotification flag, implemented by
 * SessionManager and registered as a singleton by PluginLoader.
 */
namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public interface ISessionManager
	{
		IPushNotificationDidRegisterDeviceGuidHandler PushNotificationDidRegisterDeviceGuidHandler { get; set; }

		IPushNotificationRegistrationHandler PushNotificationRegistrationHandler { get; set; }

		IPushNotificationReceivedHandler PushNotificationReceivedHandler { get; set; }

		IPushNotificationReceivedHandler PushNotificationPresentedHandler { get; set; }

		bool SingleNotification { get; set; }
	}
}
