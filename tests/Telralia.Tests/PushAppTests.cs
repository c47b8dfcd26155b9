/*
 * Tests push end to end on the running app: registering the Firebase token with the push backend
 * at launch, the error paths of registration, handing the stored token to the shop for a member,
 * and posting and publishing received pushes. The stored "DeviceToken" setting links these steps:
 * a successful registration stores it, and each send to the shop consumes and removes it.
 * Registration and sending run in the background, so tests wait on that setting before asserting.
 * ShopRequests rebuilds each shop request from Server.Arrivals so the tests can compare them as
 * plain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;
using Firebase.Messaging;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Telralia.Core;
using Telralia.Core.Messages;
using Telralia.Core.Services;
using Telralia.Core.ViewModels;
using Telralia.Droid.Custom;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers;
using Telrotec.MvvmCross.Plugins.PushNotification.Services;
using Telrotec.Settings.Core;
using Xunit;

namespace Telralia.Tests
{
    [Collection(AndroidHost.Name)]
    public class PushAppTests : RunningAppTest
    {
        /// <summary>
        /// Resolved on every access, since each test installs a new container.
        /// </summary>
        private ISettings Settings => Mvx.Resolve<ISettings>();

        /// <summary>
        /// Rebuilds each AddDeviceToken request as its path plus its query pairs joined with
        /// '&amp;' in arrival order, without re-escaping the values.
        /// </summary>
        private string[] ShopRequests => Server.Arrivals.Where(a => a.Path.EndsWith("AddDeviceToken.php")).Select(a => a.Path + "?" + string.Join("&", a.Query.Select(q => q.Key + "=" + q.Value))).ToArray();

        // The Firebase token goes, signed, to the push backend; its identifier is stored.
        [Fact]
        public void Launch_RegistersToken_AndStoresIdentifier()
        {
            // The stored token is the sign that the registration made at launch has finished.
            WaitFor(() => Settings.Contains("DeviceToken"));

            // Single also asserts that launch registered exactly once.
            var registration = Assert.Single(Server.Arrivals, a => a.Path == "/api/ApplicationTokenAdd.php");
            Assert.Equal(Firebase.Iid.FirebaseInstanceId.Instance.Token, (string)registration.Json["Token"]);
            Assert.Equal(("Android", Device.PackageName), ((string)registration.Json["Type"], (string)registration.Json["Bundle"]));
            // The backend's JSON answer carries Status true and the identifier that the app stored
            // as DeviceToken.
            Assert.Contains("\"Status\":true", registration.Response);
            Assert.Contains(Settings.Get<string>("DeviceToken"), registration.Response);
        }

        // Error paths: empty token, missing sender id, a refused signature, a registration handler.
        [Fact]
        public async Task Registration_ErrorPaths()
        {
            WaitFor(() => Settings.Contains("DeviceToken"));
            var push = Mvx.Resolve<IPushNotification>();

            // An empty token is rejected with ArgumentException, and an empty sender id throws
            // exactly Exception, since Assert.Throws does not accept subtypes.
            await Assert.ThrowsAsync<ArgumentException>(() => push.RegisterDeviceToken(""));
            Assert.Throws<Exception>(() => push.RegisterForRemoteNotifications<AnyViewModel>("secret", ""));

            // Adding a wrong secret makes the server refuse the signature; the answer has Status
            // false and no DeviceToken is left stored.
            Mvx.Resolve<ITokenService>().AddSecret("wrong secret");
            await push.RegisterDeviceToken("token-2");
            Assert.Contains("\"Status\":false", Server.Arrivals.Last().Response);
            Assert.False(Settings.Contains("DeviceToken"));

            // Once a registration handler is set, registering passes the token, package name and
            // platform to the handler instead, and no request reaches the server.
            var handler = new RecordingRegistrationHandler();
            push.PushNotificationRegistrationHandler = handler;
            var before = Server.Arrivals.Length;
            await push.RegisterDeviceToken("token-3");
            Assert.Equal(("token-3", Device.PackageName, PlatformType.Android), handler.Registered);
            Assert.Equal(before, Server.Arrivals.Length);
        }

        // Both senders send the stored token for the member to the shop, then remove it.
        [Fact]
        public void SendDeviceToken_ReachesShop_ThenRemovesToken()
        {
            WaitFor(() => Settings.Contains("DeviceToken"));
            var token = Settings.Get<string>("DeviceToken");

            // Sending runs in the background, so the test waits until the token has been removed
            // before checking the single shop request.
            Mvx.Resolve<ISessionHandler>().SendDeviceToken("42");
            WaitFor(() => !Settings.Contains("DeviceToken"));
            Assert.Equal(new[] { "/Application/Member/Actions/AddDeviceToken.php?DeviceToken=" + token + "&MemberID=42" }, ShopRequests);

            // Of the two sends in a row, only the one for 43 reaches the shop, because it removes
            // the token before the send for 44 finds one.
            Settings.Set("DeviceToken", "token-b");
            var service = Mvx.Resolve<IDeviceTokenService>();
            service.SendToken("43");
            service.SendToken("44");
            WaitFor(() => !Settings.Contains("DeviceToken"));
            Assert.Equal("/Application/Member/Actions/AddDeviceToken.php?DeviceToken=token-b&MemberID=43", ShopRequests.Last());

            // No stored token: nothing is sent.
            service.SendToken("45");
            Mvx.Resolve<ISessionHandler>().SendDeviceToken("45");
            // The pause gives any stray request time to arrive before the count is checked; it
            // must stay at 2.
            System.Threading.Thread.Sleep(200);
            Assert.Equal(2, ShopRequests.Length);
        }

        // With the app's handler the notification is posted and, the page having focus,
        // published; SingleNotification reuses id 1; without a handler the plugin posts it.
        [Fact]
        public void ReceivedPush_IsPostedAndPublished()
        {
            var notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var published = new List<string>();
            Mvx.Resolve<IMvxMessenger>().Subscribe<NotificationRecievedMessage>(m => published.Add(m.Message.Message));
            // With SingleNotification set, every post reuses id 1.
            Mvx.Resolve<IPushNotification>().SingleNotification = true;

            // "message" becomes the notification text and "order" becomes a parameter; the app's
            // handler posts the notification and publishes the message because the page has focus.
            FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["message"] = "Shipped", ["order"] = "7" }));
            WaitFor(() => published.Count == 1);
            var (id, notification) = Assert.Single(notifications.Posted);
            Assert.Equal((1, Device.AppLabel, "Shipped"), (id, notification.Title, notification.Text));

            // Without a handler the plugin posts the notification itself, with the default text
            // "No message", and publishes nothing, so the published list stays at one.
            Mvx.Resolve<IPushNotification>().PushNotificationReceivedHandler = null;
            FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["order"] = "8" }));
            WaitFor(() => notifications.Posted.Count == 2);
            Assert.Equal((Device.AppLabel, "No message"), (notifications.Posted[1].Notification.Title, notifications.Posted[1].Notification.Text));
            Assert.Single(published);
        }

        // Each notification, from the plugin's sender or the app's, opens its own message when tapped.
        [Fact]
        public void Notifications_EachOpenTheirOwnMessage()
        {
            var notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Two notifications from each sender, each with its own id, so all four stay posted.
            NotificationSender.SendNotification(new PushMessage { Message = "first" }, 2, typeof(WebWrapperViewModel));
            NotificationSender.SendNotification(new PushMessage { Message = "second" }, 3, typeof(WebWrapperViewModel));
            CustomPushNotificationReceivedHandler.SendNotification(new PushMessage { Message = "third" }, 4, typeof(WebWrapperViewModel));
            CustomPushNotificationReceivedHandler.SendNotification(new PushMessage { Message = "fourth" }, 5, typeof(WebWrapperViewModel));

            // Each notification's tap intent carries launch data that contains that notification's
            // own text.
            Assert.All(notifications.Posted, p => Assert.Contains(p.Notification.Text, p.Notification.ContentIntent.Intent.GetStringExtra("MvxLaunchData")));
            Assert.Equal(4, notifications.Posted.Count);
        }

        /// <summary>
        /// Used only as a type argument for registration.
        /// </summary>
        public class AnyViewModel { }

        private class RecordingRegistrationHandler : IPushNotificationRegistrationHandler
        {
            /// <summary>
            /// Keeps only the last registration it received.
            /// </summary>
            public (string, string, PlatformType) Registered;

            public void DidRegisterDeviceToken(string deviceToken, string bundleIdentifier, PlatformType platform)
                => Registered = (deviceToken, bundleIdentifier, platform);
        }
    }
}
