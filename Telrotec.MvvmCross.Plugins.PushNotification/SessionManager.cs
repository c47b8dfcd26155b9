/*
 * Plain store for the push handlers and the SingleNotification flag, with no logic of its own.
 * PluginLoader registers one instance as a singleton, so every resolver reads and writes the same
 * values.
 */
namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public class SessionManager : ISessionManager
	{
		public SessionManager ()
		{

		}

		#region ISessionManager implementation

		public IPushNotificationDidRegisterDeviceGuidHandler PushNotificationDidRegisterDeviceGuidHandler { get; set; }

		public IPushNotificationRegistrationHandler PushNotificationRegistrationHandler { get; set; }

		public IPushNotificationReceivedHandler PushNotificationReceivedHandler { get; set; }

		public IPushNotificationReceivedHandler PushNotificationPresentedHandler { get; set; }

		public bool SingleNotification { get; set; }
		#endregion
	}
}
