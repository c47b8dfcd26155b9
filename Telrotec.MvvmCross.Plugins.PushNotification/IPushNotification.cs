using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	/// <summary>
	/// Platform-side entry point that the app uses to register for pushes and to dispatch incoming
	/// notifications.
	/// </summary>
	public interface IPushNotification 
	{
		/// <summary>
		/// Push handler will be automatically called when push token has been received from backend.
		/// </summary>
		/// <value>The push token handler.</value>
		IPushNotificationDidRegisterDeviceGuidHandler PushNotificationDidRegisterDeviceGuidHandler {
			get;
			set;
		}

		/// <summary>
		/// Push handler will be automatically called when push token has been received from backend.
		/// </summary>
		/// <value>The push token handler.</value>
		IPushNotificationRegistrationHandler PushNotificationRegistrationHandler {
			get;
			set;
		}

		/// <summary>
		/// Push handler will be automatically called when push notification has been received for active session.
		/// </summary>
		/// <value>The push receive handler.</value>
		IPushNotificationReceivedHandler PushNotificationReceivedHandler {
			get;
			set;
		}

		/// <summary>
		/// Push handler will be automatically called when push notification has been received for active session.
		/// </summary>
		/// <value>The push notification received handler.</value>
		IPushNotificationReceivedHandler PushNotificationPresentedHandler {
			get;
			set;
		}

		PlatformType Platform {
			get;
			set;
		}

		bool SingleNotification {
			get;
			set;
		}

		/// <summary>
		/// Takes the raw token supplied by the platform.
		/// </summary>
		Task RegisterDeviceToken (string rawToken);

		/// <summary>
		/// secret is used to sign the token request. The Android and Firebase-style settings
		/// default to empty strings when they are not used.
		/// </summary>
		void RegisterForRemoteNotifications<TViewModel> (string secret, string androidSenderId = "", string applicationId = "",
			string apiKey = "", string databaseUrl = "", string storageBucket = "");

		/// <summary>
		/// parameters is the platform's raw notification payload.
		/// </summary>
		void ReceivedNotification (object parameters);
	}

	/// <summary>
	/// Implement this interface for handling device push registration on device side.
	/// </summary>
	public interface IPushNotificationRegistrationHandler {
		/// <summary>
		/// Called automatically by iSessionManager when push token has been received from backend.
		/// </summary>
		/// <param name="deviceToken">Device token.</param>
		/// <param name="bundleIdentifier">Bundle identifier.</param>
		/// <param name="platform">Platform.</param>
		void DidRegisterDeviceToken (string deviceToken, string bundleIdentifier, PlatformType platform);

	}

    /// <summary>
    /// Implement this interface for handling device push registration on device side.
    /// </summary>
	public interface IPushNotificationDidRegisterDeviceGuidHandler {
		/// <summary>
		/// Called automatically by iSessionManager when push token has been received from backend.
		/// </summary>
		/// <param name="deviceGuid">Device guid.</param>
		void DidRegisterDeviceGuid(string deviceGuid);

	}

    /// <summary>
    /// Implement this interface for handling received push notification on device side.
    /// </summary>
    public interface IPushNotificationReceivedHandler {
		/// <summary>
		/// Called automatically by SessionManager when push has been received.
		/// </summary>
		/// <param name="message">Push message.</param>
		void DidReceiveNotification (PushMessage message);
	}

}
