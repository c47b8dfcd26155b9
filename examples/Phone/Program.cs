// Plays the phone for the app: sets up the stand-in device, puts the replacement servers on the
// phone's network, starts the launcher activity as the home screen does, lets Firebase hand the
// token, delivers two pushes, and prints what the app then shows, stores, posts and publishes.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Firebase.Iid;
using Firebase.Messaging;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Telralia.Core.Messages;
using Telrotec.Settings.Core;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.StandIn;
using Android.Webkit;
using MvvmCross.Droid.Views;
using ModernHttpClient;
using Telralia.Droid;
using Telralia.Droid.Views;
using Telralia.Replacement;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            // The installed app: its package and the package file, whose classes.dex time is the build date.
            Device.PackageName = "com.example.shop";
            Device.AppLabel = "Shop";
            Device.VersionName = "2.3";
            Device.SourceDir = MakePackageFile();

            // The shop's servers, reached through the phone's network.
            var server = new ReplacementServer();
            server.Start(0, new Telralia.Core.Settings.AppSettings().SecretToken);
            var address = "127.0.0.1:" + server.Port;
            Environment.SetEnvironmentVariable(NativeMessageHandler.HostsVariable,
                string.Join(",", new[] { "beta.pushbackend.example", "shop.example", "alnotor.dk" }.Select(h => h + "=" + address)));

            ActivityManager.Install();
            ActivityManager.Launch(typeof(SplashScreen).Assembly);

            Console.WriteLine("== The app after launch");
            PrintScreen();

            // Firebase hands the app its token; the app registers it with the push backend.
            var settings = Mvx.Resolve<ISettings>();
            WaitFor(() => settings.Contains("DeviceToken"));
            Console.WriteLine("== Push registration");
            Console.WriteLine("Firebase token: " + FirebaseInstanceId.Instance.Token);
            Console.WriteLine("stored DeviceToken: " + settings.Get<string>("DeviceToken"));

            // Two pushes arrive, one with a "message" and one without.
            Mvx.Resolve<IMvxMessenger>().Subscribe<NotificationRecievedMessage>(m =>
                Console.WriteLine("published on the messenger: " + m.Message.Message));
            var notifications = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["message"] = "Your order has shipped", ["order"] = "1001" }) { From = "shop" });
            WaitFor(() => notifications.Posted.Count == 1);
            FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["order"] = "1002" }) { From = "shop" });
            WaitFor(() => notifications.Posted.Count == 2);
            Console.WriteLine("== Notifications posted");
            foreach (var (id, notification) in notifications.Posted)
                Console.WriteLine($"id {id}: \"{notification.Title}\" - \"{notification.Text}\"");

            server.Stop();
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
        }

        private static void PrintScreen()
        {
            foreach (var task in ActivityManager.Tasks)
                Console.WriteLine("task: " + string.Join(" > ", task.Select(a => a.GetType().Name)));
            var top = ActivityManager.Top;
            Console.WriteLine("top activity: " + top?.GetType().Name);
            Console.WriteLine("intent flags: " + top?.Intent?.Flags);
            Console.WriteLine("view model: " + ((top as MvxActivity)?.ViewModel)?.GetType().Name);
            Console.WriteLine("address loaded: " + ((top as WebWrapperView)?.WebView)?.Url);
        }

        private static string MakePackageFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "com.example.shop.apk");
            File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                zip.CreateEntry("classes.dex").LastWriteTime = new DateTimeOffset(2026, 12, 1, 12, 0, 0, TimeSpan.Zero);
            return path;
        }
    }
}
