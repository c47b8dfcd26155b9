// Plays the phone for the app: sets up the stand-in device, puts the replacement servers on the
// phone's network, starts the launcher activity as the home screen does, and prints what the app
// then shows.
using System;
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
            server.Start(0, new Telralia.Core.Settings.AppSettingsIxneFen().SecretToken);
            var address = "127.0.0.1:" + server.Port;
            Environment.SetEnvironmentVariable(NativeMessageHandler.HostsVariable,
                string.Join(",", new[] { "beta.pushbackend.example", "shop.example", "alnotor.dk" }.Select(h => h + "=" + address)));

            ActivityManager.Install();
            ActivityManager.Launch(typeof(SplashScreen).Assembly);

            Console.WriteLine("== The app after launch");
            PrintScreen();

            server.Stop();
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
