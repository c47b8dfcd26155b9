using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.StandIn;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;
using MvvmCross.Droid.Platform;
using Newtonsoft.Json;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers;
using Xunit;

namespace Telralia.Tests
{
    /// <summary>Tests on the Android stand-in's process-wide state run alone, one after another.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AndroidHost
    {
        public const string Name = "Android host";
    }

    /// <summary>Each test starts on a default device with a new application.</summary>
    public abstract class AndroidHostTest
    {
        protected AndroidHostTest()
        {
            Device.Reset();
            Application.Context = new Application();
        }

        protected static Context Context => Application.Context;
    }

    [Collection(AndroidHost.Name)]
    public class PushDroidTests : AndroidHostTest
    {
        // "message" becomes the text, other keys parameters; the JSON form round-trips.
        [Fact]
        public void ParseRemoteMessage_SplitsMessageFromParameters_AndJsonRoundTrips()
        {
            // "message" becomes Message and "url" the only parameter; From and SentTime are copied
            // across.
            var message = PushMessageUtils.ParseRemoteMessage(
                new RemoteMessage(new Dictionary<string, string> { ["message"] = "Hi", ["url"] = "/a" }) { From = "42", SentTime = 1000 });
            // Without a "message" key the text falls back to "No message".
            var untitled = PushMessageUtils.ParseRemoteMessage(new RemoteMessage(new Dictionary<string, string> { ["url"] = "/b" }));
            // The parsed message is serialized to JSON and parsed back; parameter values come back
            // as objects, hence the ToString in the assertion.
            var back = new PushMessageUtils().ParseNotificationDictionary(JsonConvert.SerializeObject(message));

            Assert.Equal(("Hi", "42", 1000L), (message.Message, message.From, message.SentTime.Value));
            Assert.Equal("/a", Assert.Single(message.Parameters).Value);
            Assert.Equal("No message", untitled.Message);
            Assert.Equal(("Hi", 1000L, "/a"), (back.Message, back.SentTime.Value, back.Parameters["url"].ToString()));
        }

        // Below API 16 the compat builder (always a sound); API 17+ hides an unknown time;
        // API 21+ adds the default sound and the app label as group.
        [Theory]
        [InlineData(15, true, true, null)]
        [InlineData(16, false, true, null)]
        [InlineData(17, false, false, null)]
        [InlineData(21, true, false, "App")]
        public void BuildIntentNotification_AutoCancelsWithIntent_BySdkLevel(int sdk, bool sound, bool showWhen, string group)
        {
            // The notification builder reads the SDK level, so it is set first.
            Device.SdkInt = sdk;
            var intent = PendingIntent.GetActivity(Context, 0, new Intent(Context, typeof(Activity)), 0);

            // The third argument is the icon, checked as 7 below.
            var notification = NotificationBuilder.BuildIntentNotification(new PushMessage { Title = "T", Message = "M" }, intent, 7);

            Assert.Equal(("T", "M", 7), (notification.Title, notification.Text, notification.Icon));
            Assert.Same(intent, notification.ContentIntent);
            Assert.Equal(NotificationFlags.AutoCancel, notification.Flags);
            // Tracing the cases: 15 has a sound and shows the time; 16 has no sound; 17 hides the
            // time, since no SentTime is set; 21 adds a sound and the group "App".
            Assert.Equal((sound, showWhen, group), (notification.Sound != null, notification.ShowWhen, notification.Group));
        }

        // Persistent notifications are ongoing, have no tap action and show the sent time.
        [Theory]
        [InlineData(15)]
        [InlineData(21)]
        public void BuildPersistentNotification_IsOngoingAtSentTime(int sdk)
        {
            Device.SdkInt = sdk;

            // SentTime 1234 becomes the notification's When and is shown at both API levels.
            var notification = NotificationBuilder.BuildPersistentNotification(new PushMessage { Message = "M", SentTime = 1234 }, 7);

            Assert.Equal(NotificationFlags.OngoingEvent, notification.Flags);
            Assert.Null(notification.ContentIntent);
            Assert.Equal((1234L, true), (notification.When, notification.ShowWhen));
        }

        // A caller arriving while setup runs waits, is released after it, and setup runs once;
        // so do two pushes the messaging service gets meanwhile, both handed on.
        [Fact]
        public async Task SafeEnsureInitialized_RunsSetupOnce_ReleasingWaiters()
        {
            // The singleton builds GatedSetup, whose Initialize blocks until the test opens the
            // gate; the finally block restores the default setup type.
            MvxAndroidSetupSingleton.SetupType = typeof(GatedSetup);
            var received = new ReceivedHandler();
            // Pushes the messaging service receives are handed to this handler through the
            // registered session manager.
            MvvmCross.Platform.Mvx.RegisterSingleton<ISessionManager>(new SessionManager { PushNotificationReceivedHandler = received });
            try
            {
                // The first call runs setup on a pool thread; Entered signals that Initialize has
                // started and is now blocked.
                var first = Task.Run(() => MvxAndroidSetupSingletonUtility.SafeEnsureInitialized(Context));
                Assert.True(GatedSetup.Entered.Wait(TimeSpan.FromSeconds(10)));
                // A second caller arrives while setup is blocked, so its task cannot have
                // completed yet.
                var waiter = MvxAndroidSetupSingletonUtility.SafeEnsureInitialized(Context);
                Assert.False(waiter.IsCompleted);
                var service = new TelrotecFirebaseMessagingService();
                // Two pushes arrive during setup and must be handed on once it finishes.
                service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = "one" }));
                service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = "two" }));

                // Opening the gate lets Initialize return; both waiting calls must then finish
                // within ten seconds.
                GatedSetup.Gate.Set();
                await Task.WhenAll(first, waiter).WaitAsync(TimeSpan.FromSeconds(10));
                // A call made after setup has finished returns without running it again, so Runs
                // stays at 1.
                await MvxAndroidSetupSingletonUtility.SafeEnsureInitialized(Context);

                Assert.Equal(1, GatedSetup.Runs);
                // Messages are handed on asynchronously, so the test polls for up to about five
                // seconds; the order is not checked.
                for (var i = 0; i < 100 && received.Messages.Count < 2; i++)
                    Thread.Sleep(50);
                Assert.Equal(new[] { "one", "two" }, received.Messages.OrderBy(m => m));
            }
            finally
            {
                MvxAndroidSetupSingleton.SetupType = null;
            }
        }

        private class ReceivedHandler : IPushNotificationReceivedHandler
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<string> Messages = new System.Collections.Concurrent.ConcurrentQueue<string>();

            public void DidReceiveNotification(PushMessage message) => Messages.Enqueue(message.Message);
        }

        public class GatedSetup : MvxAndroidSetup
        {
            public static readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public static readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
            public static int Runs;

            public GatedSetup(Context applicationContext) : base(applicationContext) { }

            /// <summary>
            /// No application is needed to test the locking around setup.
            /// </summary>
            protected override MvvmCross.Core.ViewModels.IMvxApplication CreateApp() => null;

            public override void Initialize()
            {
                // Interlocked keeps the count exact if callers ever run Initialize at the same
                // time.
                Interlocked.Increment(ref Runs);
                Entered.Set();
                // The wait is bounded, so a test that never opens the gate still ends.
                Gate.Wait(TimeSpan.FromSeconds(10));
            }
        }

        // Available -> true; user-resolvable -> error dialog; otherwise the activity finishes.
        [Theory]
        [InlineData(ConnectionResult.Success, true, false, false)]
        [InlineData(ConnectionResult.ServiceVersionUpdateRequired, false, true, false)]
        [InlineData(ConnectionResult.ServiceInvalid, false, false, true)]
        public void CheckDeviceForPlayServices_ByAvailability(int status, bool available, bool dialog, bool finished)
        {
            // Success returns true; an update-required status can be resolved by the user and
            // shows an error dialog; an invalid service finishes the activity.
            Device.PlayServicesStatus = status;
            var activity = new Activity();

            Assert.Equal(available, GooglePlayServiceHelper.CheckDeviceForPlayServices(activity));
            Assert.Equal((dialog, finished), (activity.Dialogs.Any(d => d.IsShowing), activity.IsFinishing));
        }

        [Fact]
        public void CheckDeviceForPlayServices_WithoutActivity_IsFalse()
        {
            // With no activity there is nothing to show a dialog on, and the check returns false.
            Assert.False(GooglePlayServiceHelper.CheckDeviceForPlayServices(null));
        }

        // The refreshed token is logged.
        [Fact]
        public void OnTokenRefresh_LogsTheToken()
        {
            new TelrotecInstanceIDListenerService().OnTokenRefresh();

            // The token for sender "sender" and scope "FCM" is the one the refresh must log at
            // Debug priority.
            var token = FirebaseInstanceId.Instance.GetToken("sender", "FCM");
            Assert.Contains(Log.Entries, e => e.Priority == LogPriority.Debug && e.Message == "Refreshed token: " + token);
        }
    }
}
