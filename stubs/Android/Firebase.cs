// Stand-in for the Xamarin bindings of Google Play services (Android.Gms.Common) and Firebase
// (Firebase, Firebase.Iid, Firebase.Messaging): the members the project calls. Plain: Play
// services answer what Android.StandIn.Device.PlayServicesStatus says; the instance id makes one
// token for the app and keeps it; messages are built by a host. Not the real bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => Android.StandIn.Device.PlayServicesStatus;

        /// <summary>Missing, outdated or disabled services the user can install, update or enable.</summary>
        public bool IsUserResolvableError(int errorCode)
            => errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
               || errorCode == ConnectionResult.ServiceDisabled;

        /// <summary>A dialog over the activity that leads the user to fix the error.</summary>
        public Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) => new Dialog(activity);
    }
}

namespace Firebase
{
    public class FirebaseOptions : Java.Lang.Object
    {
        public string GcmSenderId { get; private set; }
        public string ApplicationId { get; private set; }
        public string ApiKey { get; private set; }
        public string DatabaseUrl { get; private set; }
        public string StorageBucket { get; private set; }

        public class Builder
        {
            private readonly FirebaseOptions _options = new FirebaseOptions();

            public Builder SetGcmSenderId(string value) { _options.GcmSenderId = value; return this; }
            public Builder SetApplicationId(string value) { _options.ApplicationId = value; return this; }
            public Builder SetApiKey(string value) { _options.ApiKey = value; return this; }
            public Builder SetDatabaseUrl(string value) { _options.DatabaseUrl = value; return this; }
            public Builder SetStorageBucket(string value) { _options.StorageBucket = value; return this; }

            public FirebaseOptions Build() => (FirebaseOptions)_options.MemberwiseClone();
        }
    }

    public class FirebaseApp : Java.Lang.Object
    {
        private static FirebaseApp _default;

        private FirebaseApp(FirebaseOptions options)
        {
            Options = options;
        }

        public FirebaseOptions Options { get; }

        /// <summary>Makes the process's default app; a second call throws.</summary>
        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options)
        {
            var app = new FirebaseApp(options);
            if (Interlocked.CompareExchange(ref _default, app, null) != null)
                throw new InvalidOperationException("FirebaseApp name [DEFAULT] already exists!");
            return app;
        }
    }
}

namespace Firebase.Iid
{
    /// <summary>The app's instance id: one token, made on first use and kept.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        private readonly Lazy<string> _token = new Lazy<string>(() => Guid.NewGuid().ToString("N"));

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => _token.Value;

        public string GetToken(string authorizedEntity, string scope) => _token.Value;
    }

    public class FirebaseInstanceIdService : Service
    {
        /// <summary>Called when the token changes.</summary>
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    /// <summary>A push message as it arrives; a host builds it.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
        public string From { get; set; }
        public string To { get; set; }
        public string MessageId { get; set; }
        public string MessageType { get; set; }
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long SentTime { get; set; }
    }

    public class FirebaseMessagingService : Service
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        /// <summary>Called for each message that arrives.</summary>
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>
        /// The system's side of a push: creates the app's service that filters MessagingEvent and
        /// hands it the message.
        /// </summary>
        public static void Deliver(RemoteMessage message)
        {
            var type = Android.StandIn.Device.LoadedTypes().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
                    .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            var service = (FirebaseMessagingService)Activator.CreateInstance(type);
            service.OnCreate();
            service.OnMessageReceived(message);
        }
    }
}
