using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Telrotec.MvvmCross.Plugins.Analytics;
using Telrotec.MvvmCross.Plugins.Analytics.Models;
using Telrotec.MvvmCross.Plugins.Analytics.Services;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using Xunit;

namespace Telralia.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters here because each test
    /// replaces registrations in the shared Mvx container.
    /// </summary>
    [Collection("Mvx")]
    public class AnalyticsTests
    {
        /// <summary>
        /// Appended to the collector's base URL to form the private logging server address.
        /// </summary>
        private const string Private = "/v1/logging.php";

        /// <summary>Collector on a free 127.0.0.1 port: keeps each request's path and body and answers the body.</summary>
        private sealed class Collector : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly ConcurrentQueue<(string Path, string Body)> Hits = new ConcurrentQueue<(string, string)>();
            public readonly string Url;

            public Collector()
            {
                // Binding to port 0 lets the operating system choose a free port; the TcpListener
                // is started only to read that port and is stopped again so HttpListener can bind
                // it.
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
                // HttpListener prefixes must end in "/", and this one accepts every path under the
                // base URL, so "/echo" and "/collect" both land here.
                _listener.Prefixes.Add(Url + "/");
                _listener.Start();
                // Serve runs on the thread pool and is not awaited, so the constructor returns as
                // soon as the listener is up.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                // The loop ends once Dispose closes the listener; the GetContextAsync still
                // pending then throws inside the unawaited task, not in the test.
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                    Hits.Enqueue((context.Request.Url.AbsolutePath, body));
                    // Echoing the body back lets the RestService test check how the response is
                    // parsed against exactly what it posted.
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                    context.Response.Close();
                }
            }

            /// <summary>
            /// Blocks for up to about ten seconds until at least count hits have arrived, then
            /// returns a snapshot that may hold more than count.
            /// </summary>
            public List<(string Path, string Body)> WaitFor(int count)
            {
                WaitUntil(() => Hits.Count >= count);
                return Hits.ToList();
            }

            public void Dispose() => _listener.Close();
        }

        private class TestAnalytics : Analytics
        {
            /// <summary>
            /// DataProperty is the base class's list of records not yet dispatched; exposing it
            /// lets tests inspect what was queued.
            /// </summary>
            public List<DataObject> Queued => DataProperty;
        }

        /// <summary>
        /// CanExecuteChanged is the only event ICommand offers, so Execute raises it to give a
        /// registered command something to observe.
        /// </summary>
        private class TestCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An empty notifying view model, so RaisePropertyChanged can be called with any property
        /// name.
        /// </summary>
        private class ViewModel : MvxNotifyPropertyChanged { }

        /// <summary>A rest service that keeps each posted record and answers nothing.</summary>
        public class RecordingRest : DispatchProxy
        {
            public readonly ConcurrentQueue<object> Posted = new ConcurrentQueue<object>();

            /// <summary>
            /// Each call on the proxy records its second argument, which is the posted record for
            /// the post methods, and returns a completed Task of the method's generic result type
            /// holding null. This assumes every called method returns Task&lt;T&gt; and takes at
            /// least two arguments.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Posted.Enqueue(args[1]);
                // Task.FromResult is found by reflection because T is known only at run time; a
                // null result means the service "answers nothing".
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(method.ReturnType.GetGenericArguments()[0]).Invoke(null, new object[] { null });
            }
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms intervals, about ten seconds, and then asserts, so a
        /// timeout fails the test instead of hanging it.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Settings default to a new MemorySettings unless one is passed. Every server in the
        /// configuration points at url, so no hit goes anywhere other than the host the test chose.
        /// </summary>
        private static TestAnalytics NewAnalytics(string url, int dispatchInterval, IAnalyticsSettings settings = null)
        {
            Mvx.IoCProvider.RegisterType<IRestService, RestService>();
            Mvx.IoCProvider.RegisterSingleton<IAnalyticsSettings>(settings ?? new MemorySettings());
            var analytics = new TestAnalytics();
            // Configuration is assigned after construction, once the container registrations above
            // are in place.
            analytics.Configuration = new AnalyticsConfiguration
            {
                PrivateLoggingServer = url + Private,
                GoogleLoggingServer = url + "/collect",
                GoogleValidationServer = url + "/debug/collect",
                DispatchInterval = dispatchInterval,
                GoogleTrackingId = "UA-1-1",
                AppName = "Telralia",
                AppVersion = "1.0",
                AppIdentifier = "com.telralia",
            };
            return analytics;
        }

        // The answer comes back parsed: as is for string, JSON otherwise, default when empty or not JSON.
        [Fact]
        public async Task RestService_ReturnsTheBodyParsed()
        {
            using (var collector = new Collector())
            {
                var rest = new RestService();
                var url = collector.Url + "/echo";
                Func<FormUrlEncodedContent> form = () => new FormUrlEncodedContent(new Dictionary<string, string> { ["a"] = "b" });
                // The form body is "a=b"; it is echoed back, and for a string result it is
                // returned as is.
                Assert.Equal("a=b", await rest.MakePostRequestForObject<string>(url, form()));
                // The echoed "a=b" is not JSON, so parsing it as PrivateResponseObject gives the
                // default, null.
                Assert.Null(await rest.MakePostRequestForObject<PrivateResponseObject>(url, form()));
                // The object is posted as JSON and echoed back, so it parses into a copy whose
                // Status is "ok".
                Assert.Equal("ok", (await rest.MakePostRequestForObject<PrivateResponseObject>(url, new PrivateResponseObject { Status = "ok" })).Status);
                // A GET sends no body, so the echo is empty and the result is null.
                Assert.Null(await rest.MakeGetRequestForObject<PrivateResponseObject>(url));
            }
        }

        // Exceptions tracked on several threads while sends take the queue all go out, each once.
        [Fact]
        public void Exceptions_FromSeveralThreads_AllSentOnce()
        {
            // The proxy stands in for IRestService, so sending needs no network and every posted
            // record is kept for counting.
            var rest = DispatchProxy.Create<IRestService, RecordingRest>();
            Mvx.IoCProvider.RegisterSingleton(rest);
            Mvx.IoCProvider.RegisterSingleton<IAnalyticsSettings>(new MemorySettings());
            // Google logging is off here; the assertions below expect exactly one post for each
            // exception.
            var analytics = new TestAnalytics { Configuration = new AnalyticsConfiguration { LogToGoogle = false } };

            // Four threads each track 2500 exceptions with descriptions "t-i", giving 10000
            // distinct values in all.
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                for (var i = 0; i < 2500; i++)
                    analytics.TrackException(this, t + "-" + i, "obs", false, "guid");
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());

            var posted = ((RecordingRest)(object)rest).Posted;
            // Sending continues after the threads finish, so the test waits for the count; the
            // short sleep then gives any duplicate posts time to show up before the exact count is
            // checked.
            WaitUntil(() => posted.Count >= 10000);
            Thread.Sleep(100);
            // "exd" holds the exception description: 10000 distinct values means none was lost,
            // and a total of 10000 on the next line means none was sent twice.
            Assert.Equal(10000, posted.Cast<DataObject>().Select(x => x.Data.First(d => d.Key == "exd").Value).Distinct().Count());
            Assert.Equal(10000, posted.Count);
        }

        // With tracking off nothing is queued.
        [Fact]
        public void Track_WithTrackingOff_QueuesNothing()
        {
            // A dispatch interval of 600 keeps records in Queued while the tests inspect it.
            var analytics = NewAnalytics("http://127.0.0.1:9", 600);
            // Turning tracking off is checked for both events and exceptions.
            analytics.Configuration.TrackingEnabled = false;
            analytics.TrackEvent(this, "cat", "act", "lab", 1);
            analytics.TrackException(this, new Exception("x"));
            Assert.Empty(analytics.Queued);
        }

        // A registered view-model property change and a registered command's event record one hit each.
        [Fact]
        public void RegisteredPropertyAndCommand_EachRecordOneHit()
        {
            var analytics = NewAnalytics("http://127.0.0.1:9", 600);
            var viewModel = new ViewModel();
            var command = new TestCommand();
            // Only "Name" is registered, so raising "Other" below must record nothing.
            analytics.RegisterViewModelPropertiesForTracking(viewModel, new List<string> { "Name" });
            analytics.RegisterCommandsForTracking(new List<ICommand> { command });

            viewModel.RaisePropertyChanged("Name");
            viewModel.RaisePropertyChanged("Other");
            command.Execute(null);

            // Assert.Collection also checks the order: the property hit, labelled with its name,
            // comes first, then the command hit with category "command".
            Assert.Collection(analytics.Queued,
                x => Assert.Contains(new KeyValuePair<string, string>("el", "Name"), x.Data),
                x => Assert.Contains(new KeyValuePair<string, string>("ec", "command"), x.Data));
        }
    }

    /// <summary>
    /// Checks the gzip helper in both directions on repetitive text.
    /// </summary>
    public class AnalyticsCompressionTests
    {
        // Gzip both ways.
        [Fact]
        public void Zip_CompressThenDecompress_GivesTheText()
        {
            // 20 repeats of a 19-character phrase give 380 characters, which is repetitive enough
            // for gzip to shrink.
            var text = string.Concat(Enumerable.Repeat("Telralia analytics ", 20));
            var zipped = Compression.Zip(text, CompressionMode.Compress);
            Assert.True(zipped.Length < text.Length);
            Assert.Equal(text, Compression.Zip(zipped, CompressionMode.Decompress));
        }
    }
}
