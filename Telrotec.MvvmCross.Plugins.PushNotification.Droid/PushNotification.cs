/*
 * Android implementation of push registration. The handler properties and SingleNotification live
 * in the injected session manager, so their values are shared with anything else that uses it.
 * RegisterForRemoteNotifications first initializes Firebase with the given options and stores the
 * target view model's type name in shared preferences. It then calls
 * DoRegisterRemoteNotifications, which requires a sender id, stores the secret and checks Play
 * services on the top activity. After that it fetches an FCM token on a background task and hands
 * it to RegisterDeviceToken, which either passes the token to a custom registration handler or
 * posts it to the token service.
 */
using Android.App;
using Android.Content;
using Firebase;
using Firebase.Iid;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Platform;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers;
using Telrotec.MvvmCross.Plugins.PushNotification.Services;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid
{
    /// <summary>
    ///     Service handler for registrering this device with a token and send it to backoffice service.
    /// </summary>
    public class PushNotification : IPushNotification
    {
        /// <summary>
        /// Posts device tokens to the backend and holds the optional request secret.
        /// </summary>
        private readonly ITokenService _tokenService;
        private readonly ISessionManager _sessionManager;

        public PushNotification(ITokenService tokenService, ISessionManager sessionManager)
        {
            _tokenService = tokenService;
            _sessionManager = sessionManager;
        }

        /// <summary>
        ///     Optional callback, that can be set for reacting on when the device gets a GUID back from the
        ///     backend.
        /// </summary>
        /// <value>The push notification did register device guid handler.</value>
        public IPushNotificationDidRegisterDeviceGuidHandler PushNotificationDidRegisterDeviceGuidHandler
        {
            get => _sessionManager.PushNotificationDidRegisterDeviceGuidHandler;
            set => _sessionManager.PushNotificationDidRegisterDeviceGuidHandler = value;
        }

        /// <summary>
        ///     Callback for handeling server response of PushNotificationRegistrationHandler
        /// </summary>
        /// <value>The push notification registration handler.</value>
        public IPushNotificationRegistrationHandler PushNotificationRegistrationHandler
        {
            get => _sessionManager.PushNotificationRegistrationHandler;
            set => _sessionManager.PushNotificationRegistrationHandler = value;
        }

        /// <summary>
        /// Callback for handeling push notifications when they are received - while app is in foreground.
        /// </summary>
        /// <value>The push notification received handler.</value>
        public IPushNotificationReceivedHandler PushNotificationReceivedHandler
        {
            get => _sessionManager.PushNotificationReceivedHandler;
            set => _sessionManager.PushNotificationReceivedHandler = value;

        }

        /// <summary>
        /// kept for interface implementation purposes
        /// </summary>
        /// <value>The push notification presented handler.</value>
        public IPushNotificationReceivedHandler PushNotificationPresentedHandler
        {
            get => _sessionManager.PushNotificationPresentedHandler;
            set => _sessionManager.PushNotificationPresentedHandler = value;
        }

        public bool SingleNotification
        {
            get => _sessionManager.SingleNotification;
            set => _sessionManager.SingleNotification = value;
        }

        /// <summary>
        /// Unlike the other properties, this one is kept on the instance rather than in the session
        /// manager.
        /// </summary>
        public PlatformType Platform { get; set; }
        /// <summary>
        /// kept for interface implementation purposes
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public void ReceivedNotification(object parameters)
        {
        }

        /// <summary>
        ///     Register this device at the backoffice service.
        /// </summary>
        /// <returns>The device token.</returns>
        /// <param name="rawToken">Raw token.</param>
        public async Task RegisterDeviceToken(string rawToken)
        {
            // An empty token stops registration here; neither the handler nor the token service is
            // called.
            if (string.IsNullOrEmpty(rawToken))
            {
                var errorMsg = "No deviceToken received from rawToken in RegisterDeviceToken";
                MvxTrace.Error(errorMsg);
                throw new ArgumentException(errorMsg);
            }
            var app_identifier = Application.Context.PackageName;
            var platform = PlatformType.Android;

            // A registration handler takes over completely: the token service is not called and
            // the GUID handler is not notified.
            if (PushNotificationRegistrationHandler != null)
                PushNotificationRegistrationHandler.DidRegisterDeviceToken(rawToken, app_identifier, platform);
            else
            {
                var response = await _tokenService.PostToken(rawToken, app_identifier, platform.ToString());

                // A null or unsuccessful response only logs a warning; the GUID handler is still
                // called below.
                if (response == null || !response.Status)
                    Mvx.Warning(
                        "Push Notification registration server responded back with an error! This might be wrong or missing bundle identifier on server.");

                // With a null response the handler receives a null identifier.
                PushNotificationDidRegisterDeviceGuidHandler?.DidRegisterDeviceGuid(response?.Identifier);
            }
        }

        public void RegisterForRemoteNotifications<TViewModel>(string secret, string androidSenderId = "", string applicationId = "", string apiKey = "", string databaseUrl = "",
            string storageBucket = "")
        {
            // Setup FirebaseOptions
            SetupFirebase(androidSenderId, applicationId, apiKey, databaseUrl, storageBucket);

            var viewModelTypeToStore = typeof(TViewModel);
            var assembly = viewModelTypeToStore.Assembly;
            // Produces the type's full name followed by the full assembly display name (name,
            // version, culture, public key token), a form Type.GetType can resolve later.
            var typeWithKey = $"{viewModelTypeToStore.ToString()}, { assembly.GetName().ToString()}";

            // The preferences file and the key are both named "ViewModelToShow"; whoever reads the
            // type back must use the same two names.
            var sharedPreferences = Application.Context.GetSharedPreferences("ViewModelToShow", FileCreationMode.Private);
            var sharedPreferencesEditor = sharedPreferences.Edit();
            sharedPreferencesEditor.PutString("ViewModelToShow", typeWithKey);
            // Commit writes synchronously, so the type name is saved before registration starts.
            sharedPreferencesEditor.Commit();

            // Called after SetupFirebase so the token request runs against the initialized
            // Firebase app.
            DoRegisterRemoteNotifications(secret, androidSenderId);
        }


        public void DoRegisterRemoteNotifications(string secret, string androidSenderId = "")
        {
            // Checked before anything else, so a missing sender id leaves the secret unstored and
            // no token requested.
            if (string.IsNullOrEmpty(androidSenderId))
            {
                throw new Exception("Missing androidSenderId parameter for 'RegisterForRemoteNotifications'");
            }

            if (!string.IsNullOrEmpty(secret))
            {
                _tokenService.AddSecret(secret);
            }

            // If there is no top activity, this is null and the Play services check below returns
            // false, skipping registration.
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            if (GooglePlayServiceHelper.CheckDeviceForPlayServices(activity))
            {
                // The token fetch runs on a thread-pool task, so this method returns before
                // registration completes and callers cannot await it.
                Task.Factory.StartNew(async delegate
                {
                    // get token
                    var token = FirebaseInstanceId.Instance.GetToken(androidSenderId, "FCM");

                    // register token
                    await RegisterDeviceToken(token);
                });
            }
        }

        /// <summary>
        /// Empty-string defaults are passed straight into the options builder; nothing here checks
        /// them.
        /// </summary>
        private void SetupFirebase(string senderId = "", string applicationId = "", string apiKey = "", string databaseUrl = "", string storageBucket = "")
        {
            var options = new FirebaseOptions
                            .Builder()
                            .SetGcmSenderId(senderId)
                            .SetApplicationId(applicationId)
                            .SetApiKey(apiKey)
                            .SetDatabaseUrl(databaseUrl)
                            .SetStorageBucket(storageBucket)
                            .Build();
            // Any exception from resolving the top activity or from initialization is swallowed,
            // and registration continues anyway.
            try
            {
                var topActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
                FirebaseApp.InitializeApp(topActivity.Activity, options);
            }
            catch(Exception)
            {

            }
        }
    }
}
