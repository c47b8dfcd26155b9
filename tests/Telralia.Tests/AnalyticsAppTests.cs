using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Runtime;
using Android.StandIn;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Telralia.Core.ViewModels;
using Telralia.Droid;
using Telralia.Replacement;
using Telrotec.MvvmCross.Plugins.Analytics;
using Telrotec.MvvmCross.Plugins.Analytics.Droid;
using Telrotec.MvvmCross.Plugins.Analytics.Droid.Services;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using Xunit;

namespace Telralia.Tests
{
    /// <summary>The analytics plugin as the app loads it, pointed at the replacement once loaded.</summary>
    [Collection(AndroidHost.Name)]
    public class AnalyticsAppTests : RunningAppTest, IDisposable
    {
        private const string Private = "/v1/logging.php", Google = "/collect", Crash = "TelrotecException";

        private static IAnalytics Analytics => Mvx.Resolve<IAnalytics>();
        private static IAnalyticsSettings Settings => Mvx.Resolve<IAnalyticsSettings>();

        public AnalyticsAppTests() => Relaunch();

        void IDisposable.Dispose()
        {
            // Its crash handlers stay on process-wide events: tracking off, they post no more.
            Analytics.Configuration.TrackingEnabled = false;
            Dispose();
        }

        /// <summary>The process is killed and the app launched again on the same phone and store.</summary>
        private void Relaunch()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            ActivityManager.Reset();
            Application.Context = new Application();
            ActivityManager.Install();
            var start = Device.ActivityStarter;
            Device.ActivityStarter = (context, intent) =>
            {
                // As an activity starts once the plugin is loaded (before the first page), its caller points it.
                if (Mvx.CanResolve<IAnalytics>() && Analytics.Configuration is var c)
                    (c.PrivateLoggingServer, c.GoogleLoggingServer, c.GoogleValidationServer, c.GoogleTrackingId, c.DispatchInterval) =
                        (Server.BaseAddress + "v1/logging.php", Server.BaseAddress + "collect", Server.BaseAddress + "debug/collect", "UA-7-1", 1);
                start(context, intent);
            };
            ActivityManager.Launch(typeof(SplashScreen).Assembly);
        }

        /// <summary>A field of a record: a form field, or a pair of a private record's JSON.</summary>
        private static string Field(Arrival a, string key) => a.Form != null ? a.Form.FirstOrDefault(f => f.Key == key).Value
            : (string)a.Json?["Data"]?.FirstOrDefault(d => (string)d["Key"] == key)?["Value"];

        private Arrival[] WaitForHits(Func<Arrival, bool> match, int count = 1)
        {
            for (var i = 0; i < 300 && Server.Arrivals.Count(match) < count; i++)
                Thread.Sleep(50);
            Assert.True(Server.Arrivals.Count(match) >= count, "hits missing");
            return Server.Arrivals.Where(match).ToArray();
        }

        private Func<Arrival, bool> Session(string status, int from = 0)
            => x => Array.IndexOf(Server.Arrivals, x) >= from && x.Path == Private && Field(x, "sc") == status;

        private static void ShowPage() => Mvx.Resolve<IMvxViewPresenter>().Show(
            new MvxViewModelRequest(typeof(WebWrapperViewModel), WebWrapperViewModel.BuildBundle("https://shop.example/more"), null));

        /// <summary>The plugin's handler on each process-wide crash event (AppDomain's is kept by AppContext).</summary>
        private static Delegate[] CrashHandlers(IAnalytics analytics) =>
            new[] { (typeof(AppContext), "UnhandledException"), (typeof(AndroidEnvironment), "UnhandledExceptionRaiser"), (typeof(TaskScheduler), "UnobservedTaskException") }
                .Select(e => ((Delegate)e.Item1.GetField(e.Item2, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                    ?.GetInvocationList().SingleOrDefault(d => d.Target == analytics)).ToArray();

        public class Recorder : DispatchProxy
        {
            public readonly List<string> Calls = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add(method.Name);
                return null;
            }
        }

        // Configured from the device, crash handlers attached; a second load of the same store
        // keeps the ClientId and takes the build date from the package's classes.dex.
        [Fact]
        public void Load_ConfiguresFromDevice_AndKeepsClientId()
        {
            var first = Analytics;
            var c = first.Configuration;
            Assert.IsType<DroidAnalytics>(first);
            Assert.Equal((Device.AppLabel, Device.PackageName, Device.VersionName, "Android (" + Device.Brand + ")", Device.Release, Device.Model, "Language: English", "Sim Language: dk"),
                (c.AppName, c.AppIdentifier, c.AppVersion, c.DeviceOS, c.DeviceOSVersion, c.DeviceModel, c.Langauge, c.SimLangauge));
            Assert.Null(first.GetBuildDate());
            Assert.All(CrashHandlers(first), Assert.NotNull);

            var dexTime = new DateTimeOffset(2026, 12, 1, 12, 0, 0, TimeSpan.Zero);
            Device.SourceDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".apk");
            using (var package = ZipFile.Open(Device.SourceDir, ZipArchiveMode.Create))
                package.CreateEntry("classes.dex").LastWriteTime = dexTime.ToLocalTime();
            Relaunch();
            File.Delete(Device.SourceDir);

            Assert.NotSame(first, Analytics);
            Assert.Equal((c.ClientId, dexTime.UtcDateTime), (Analytics.Configuration.ClientId, Analytics.GetBuildDate()));
            // The first load's lifecycle callbacks saw its page destroyed: the app's exit.
            WaitForHits(Session("end"));
        }

        // Hits go after the interval to the private server, then to Google as form fields; to
        // the validation server when asked; nothing while tracking is off.
        [Fact]
        public void Track_DispatchesToPrivateThenGoogle()
        {
            var analytics = Analytics;
            var c = analytics.Configuration;
            Func<Arrival, bool> mine = x => Field(x, "linkid") == nameof(Track_DispatchesToPrivateThenGoogle);
            WaitForHits(Session("start"));   // the launch's own send has gone: the three below go as one batch
            c.TrackingEnabled = false;
            analytics.TrackEvent(this, "off", "off", "off", 0);
            (c.TrackingEnabled, c.UserId) = (true, "member-42");

            analytics.TrackEvent("Shop.CartViewModel", "cart", "add", "sku-1", 2);
            analytics.TrackPage(this, "shop.example", "/cart", "Cart");
            analytics.TrackScreenView(this, "Cart");
            var hits = WaitForHits(mine, 6);
            Assert.Equal(new[] { Private, Private, Private, Google, Google, Google }, hits.Select(x => x.Path));
            Assert.StartsWith($"v=1&tid=UA-7-1&cid={c.ClientId}&uid=member-42&ds=app&an={c.AppName}&av={c.AppVersion}&aid={c.AppIdentifier}" +
                "&t=event&cd=CartViewModel&linkid=Track_DispatchesToPrivateThenGoogle&ec=cart&ea=add&el=sku-1&ev=2&qt=", hits[3].Body);
            Assert.Equal(("/cart", "Cart"), (Field(hits[4], "dp"), Field(hits[5], "cd")));
            Assert.True(int.Parse(Field(hits[3], "qt")) >= 0);

            analytics.UseGoogleValidationServer(true);
            analytics.TrackEvent(this, "cart", "checkout", "validated", 1);
            Assert.Equal(new[] { Private, "/debug/collect" }, WaitForHits(mine, 8).Skip(6).Select(x => x.Path));
            Assert.DoesNotContain(Server.Arrivals, x => Field(x, "el") == "off");
        }

        // Exceptions and the three crash handlers report at once, to the private server only; a
        // crash that could not be sent stays saved, goes on the next AppStart and is then cleared.
        [Fact]
        public void Exceptions_AndCrashes_GoToPrivateOnly_SavedCrashOnNextStart()
        {
            var analytics = Analytics;
            var handlers = CrashHandlers(analytics);
            var faulted = Task.FromException<int>(new Exception("task crash"));
            analytics.TrackException(this, new InvalidOperationException("tracked"));
            handlers[0].DynamicInvoke(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(new Exception("foreground crash"), true));
            handlers[1].DynamicInvoke(null, new RaiseThrowableEventArgs(new Exception("background crash")));
            handlers[2].DynamicInvoke(faulted, new UnobservedTaskExceptionEventArgs(faulted.Exception));

            var reports = new[] { "tracked", "foreground crash", "background crash", "task crash" };
            Assert.All(WaitForHits(x => Field(x, "t") == "exception" && reports.Any(Field(x, "exd").Contains), 4), x => Assert.Equal(Private, x.Path));
            WaitFor(() => !Settings.Contains(Crash));

            // A crash the collector answers with a failure stays saved.
            analytics.Configuration.PrivateLoggingServer = Server.BaseAddress + "v1/refused.php";
            handlers[1].DynamicInvoke(null, new RaiseThrowableEventArgs(new Exception("refused crash")));
            WaitForHits(x => x.Path == "/v1/refused.php");
            Thread.Sleep(200);
            Assert.True(Settings.Contains(Crash));
            analytics.Configuration.PrivateLoggingServer = Server.BaseAddress + "v1/logging.php";

            // The app closes; a crash while the collector never answers (a dead network) is kept
            // and sent when the app is opened again, online.
            ActivityManager.Reset();
            WaitForHits(Session("end"));
            var hole = new TcpListener(IPAddress.Loopback, 0);
            hole.Start();
            analytics.Configuration.PrivateLoggingServer = "http://" + hole.LocalEndpoint + Private;
            handlers[1].DynamicInvoke(null, new RaiseThrowableEventArgs(new Exception("offline crash")));
            using (hole.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10)).Result)
            {
                Assert.True(Settings.Contains(Crash));
                ActivityManager.Launch(typeof(SplashScreen).Assembly);
                WaitForHits(x => Field(x, "linkid") == "AppStart" && Field(x, "exd").Contains("offline crash"));
                WaitFor(() => !Settings.Contains(Crash));
            }
            hole.Stop();
        }

        // Host activities start the app (a page, never a splash) and exit it, ending and starting
        // sessions; the install counts once per store, the launch time once; with 004's RuntimeService
        // registered, pauses end and resumes start sessions, repeats ignored.
        [Fact]
        public void HostActivities_StartAndEndSessions_InstallOnce()
        {
            WaitForHits(Session("start"));
            var from = Server.Arrivals.Length;
            Settings.Clear();
            ActivityManager.Reset();
            var recorder = DispatchProxy.Create<IAnalytics, Recorder>();   // 004's callbacks, once more, on a recorder
            ((Application)Application.Context).RegisterActivityLifecycleCallbacks(new ActivityLifecycleCallbacks(recorder));
            ActivityManager.Launch(typeof(SplashScreen).Assembly);
            ActivityManager.Rotate();       // the one page, turned: neither an exit nor a start
            ShowPage();
            ActivityManager.Top.Finish();
            ActivityManager.Reset();
            ActivityManager.Launch(typeof(SplashScreen).Assembly);
            Analytics.RegisterAppFinishedLaunching();
            Analytics.RegisterAppFinishedLaunching();
            Assert.Equal(new[] { "AppStart", "AppExit", "AppStart" }, ((Recorder)(object)recorder).Calls);

            Assert.All(WaitForHits(Session("end", from), 2), x => Assert.True(int.Parse(Field(x, "ev")) >= 0));
            WaitForHits(Session("start", from), 2);
            WaitForHits(x => Field(x, "el") == "StartupTime");
            Thread.Sleep(300);
            var hits = Server.Arrivals.Skip(from).Where(x => x.Path == Private).ToArray();
            Assert.Equal((2, 2, 1, 1), (hits.Count(x => Field(x, "sc") == "end"), hits.Count(x => Field(x, "sc") == "start"),
                hits.Count(x => Field(x, "ec") == "install"), hits.Count(x => Field(x, "el") == "StartupTime")));

            from = Server.Arrivals.Length;
            var service = new RuntimeService();
            service.OnCreate();
            Assert.Same(service, ((RuntimeServiceBinder)service.OnBind(new Intent(Application.Context, typeof(RuntimeService)))).Service);
            ((Application)Application.Context).RegisterActivityLifecycleCallbacks(service);
            ShowPage();                     // first page paused (end), new page created (start) and resumed
            ActivityManager.Top.Finish();   // new page paused (end) and destroyed, first page resumed (start)
            WaitForHits(Session("start", from), 2);
            Thread.Sleep(300);
            Assert.Equal((2, 2), (Server.Arrivals.Count(Session("end", from)), Server.Arrivals.Count(Session("start", from))));
        }

        // The app's store keeps bool, int, long, float and string as such, other types
        // serialized; Clear keeps KeysNotToClear.
        [Fact]
        public void Settings_NativeTypesKeptAsSuch_OthersSerialized()
        {
            var settings = Settings;
            var values = new object[] { true, 42, 1L << 40, 1.5f, "text", new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), new Version(1, 2) };
            var keys = values.Select((v, i) => "k" + i).ToArray();
            for (var i = 0; i < values.Length; i++)
                settings.SetValue(keys[i], values[i]);

            var stored = PreferenceManager.GetDefaultSharedPreferences(Application.Context).All;
            Assert.Equal(values.Take(5).Concat(new[] { "\"2026-01-02T03:04:05Z\"", "\"1.2\"" }), keys.Select(k => stored[k]));
            Assert.Equal(values, values.Select((v, i) => settings.GetValue(v.GetType(), keys[i])));

            settings.KeysNotToClear.Add("k4");
            settings.Clear();
            Assert.Equal(new[] { "k4" }, keys.Where(settings.Contains));
        }

        // Dates from the assembly version (days and two-second steps after 2000-01-01), Java time
        // (ms after 1970, UTC) and a PE header's linker time (plus whole hours of local offset).
        [Fact]
        public void AssemblyLookup_Dates_AsTheirCommentsSay()
        {
            Assert.Equal(new DateTime(2000, 1, 1), Mvx.Resolve<IAssemblyLookup>().GetBuildDate());
            var versioned = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("V") { Version = new Version(1, 0, 7000, 21600) }, AssemblyBuilderAccess.Run);
            Assert.Equal(new DateTime(2019, 3, 2, 12, 0, 0), new AssemblyLookup(versioned).GetBuildDate());
            var javaTime = AssemblyLookup.FromJavaTime(86400000);
            Assert.Equal((new DateTime(1970, 1, 2), DateTimeKind.Utc), (javaTime, javaTime.Kind));

            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[60].Concat(BitConverter.GetBytes(128)).Concat(new byte[72]).Concat(BitConverter.GetBytes(1700000000)).ToArray());
            var linked = new DateTime(2023, 11, 14, 22, 13, 20);
            Assert.Equal(linked.AddHours(TimeZoneInfo.Local.GetUtcOffset(linked).Hours), AssemblyLookup.RetrieveLinkerTimestamp(file));
            File.Delete(file);
        }
    }
}
