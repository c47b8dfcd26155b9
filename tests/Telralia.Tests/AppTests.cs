using System;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Webkit;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using ModernHttpClient;
using Telralia.Replacement;
using Telralia.Core;
using Telralia.Core.Services;
using Telralia.Core.Settings;
using Telralia.Core.ViewModels;
using Telralia.Droid;
using Telralia.Droid.Custom;
using Telralia.Droid.Services;
using Telralia.Droid.Views;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.Settings.Core;
using Xunit;

namespace Telralia.Tests
{
    /// <summary>
    /// Starts the app as a phone does: the launcher activity on a new device whose network reaches
    /// the replacement servers.
    /// </summary>
    public abstract class RunningAppTest : AndroidHostTest, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own server.
        /// </summary>
        protected readonly ReplacementServer Server = new ReplacementServer();

        protected RunningAppTest()
        {
            // Port 0 makes the server choose a free port, which is read back later through
            // Server.Port.
            Server.Start(0, new AppSettings().SecretToken);
            // Each named host is routed to the loopback port, so the app's HTTP requests to those
            // hosts reach the replacement server.
            Environment.SetEnvironmentVariable(NativeMessageHandler.HostsVariable,
                "beta.pushbackend.example=127.0.0.1:" + Server.Port + ",shop.example=127.0.0.1:" + Server.Port + ",alnotor.dk=127.0.0.1:" + Server.Port);
            // A new container keeps registrations made by earlier tests from carrying over.
            Mvx.IoCProvider = new MvxIoCProvider();
            // The base constructor has already reset the device and created a new Application;
            // activity state is now cleared and reinstalled before the launcher runs.
            ActivityManager.Reset();
            ActivityManager.Install();
            ActivityManager.Launch(typeof(SplashScreen).Assembly);
        }

        public void Dispose()
        {
            // Clearing the variable stops later tests from inheriting the host mapping.
            Environment.SetEnvironmentVariable(NativeMessageHandler.HostsVariable, null);
            Server.Stop();
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms intervals, about five seconds, before asserting.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                System.Threading.Thread.Sleep(50);
            Assert.True(condition());
        }

        protected static string ShopUrl
        {
            get
            {
                var settings = Mvx.Resolve<IAppSettings>();
                // BaseUrl is used as a format string, with ShopId filling its placeholder; it
                // resolves only after launch has registered IAppSettings.
                return string.Format(settings.BaseUrl, settings.ShopId);
            }
        }

        /// <summary>
        /// The cast throws if the top activity is not a web page.
        /// </summary>
        protected static WebWrapperView TopPage => (WebWrapperView)ActivityManager.Top;
    }

    [Collection(AndroidHost.Name)]
    public class AppStartTests : RunningAppTest
    {
        // Setup loads the plugins, the app start registers for push, installs the handler and
        // shows the shop's first page as the only activity.
        [Fact]
        public void Launch_ShowsShopPageAsRoot_AndSetsUpPush()
        {
            // After launch there is exactly one task holding exactly one page, so the splash
            // screen is not left on the stack.
            var task = Assert.Single(ActivityManager.Tasks);
            var page = Assert.IsType<WebWrapperView>(Assert.Single(task));
            // ClearTop together with ClearTask makes the shop page the root of its task.
            Assert.Equal(ActivityFlags.ClearTop | ActivityFlags.ClearTask, page.Intent.Flags);
            Assert.Equal(ShopUrl, ((WebWrapperViewModel)page.ViewModel).Url);
            Assert.Equal(ShopUrl, page.WebView.Url);

            var push = Mvx.Resolve<IPushNotification>();
            Assert.IsType<CustomPushNotificationReceivedHandler>(push.PushNotificationReceivedHandler);
            Assert.NotNull(push.PushNotificationDidRegisterDeviceGuidHandler);
            // Start-up stores the app start's type name in the "ViewModelToShow" shared
            // preference.
            Assert.Contains("Telralia.Core.AlvitraAppStart",
                Context.GetSharedPreferences("ViewModelToShow", FileCreationMode.Private).GetString("ViewModelToShow", null));
            Assert.True(Mvx.CanResolve<Telrotec.MvvmCross.Plugins.Analytics.IAnalytics>());
            Assert.True(Mvx.CanResolve<MvvmCross.Plugins.Messenger.IMvxMessenger>());
            Assert.True(Mvx.CanResolve<IDeviceTokenService>());

            // Round-trips a value to check that the settings plugin is registered and working.
            Mvx.Resolve<ISettings>().Set("k", 5);
            Assert.Equal(5, Mvx.Resolve<ISettings>().Get<int>("k"));
        }

        // Home is the shop page without a right button; the menu is the menu view model.
        [Fact]
        public void MenuRoot_RequestsHomeAndMenu()
        {
            // IoCConstruct builds the root with its constructor dependencies taken from the
            // container.
            var root = Mvx.IoCProvider.IoCConstruct<BurgerMenuRootViewModel>();

            Assert.Equal(typeof(WebWrapperViewModel), root.HomeRequest.ViewModelType);
            Assert.Equal(ShopUrl, root.HomeRequest.ParameterValues["url"]);
            // The button type is passed as the string "None".
            Assert.Equal("None", root.HomeRequest.ParameterValues["buttonType"]);
            Assert.Equal(typeof(BurgerMenuViewModel), root.MenuRequest.ViewModelType);
        }

        // ClearStack clears the task; with another presentation value or none, a phone below
        // SDK 21 opens a new task, a newer one the page on top.
        [Theory]
        [InlineData("ClearStack", 28, 1, 1, ActivityFlags.ClearTop | ActivityFlags.ClearTask)]
        [InlineData("NoHistory", 28, 1, 2, (ActivityFlags)0)]
        [InlineData(null, 19, 2, 1, ActivityFlags.MultipleTask)]
        [InlineData(null, 28, 1, 2, (ActivityFlags)0)]
        public void Presenter_ShowsByNavigationMode(string mode, int sdk, int tasks, int pagesInTask, ActivityFlags flags)
        {
            // The presenter reads the SDK level at show time, so it is set before Show is called.
            Device.SdkInt = sdk;
            // A null mode means no presentation bundle at all, not a bundle without the key.
            var presentation = mode == null ? null : new MvxBundle();
            presentation?.Data.Add("NavigationMode", mode);

            // Tracing the cases: "ClearStack" on 28 leaves one task with one page; "NoHistory" or
            // no mode on 28 adds a second page with no flags; no mode on 19 opens a second task
            // with MultipleTask.
            Mvx.Resolve<IMvxViewPresenter>().Show(new MvxViewModelRequest(typeof(WebWrapperViewModel), WebWrapperViewModel.BuildBundle("https://shop.example/x"), presentation));

            Assert.Equal(tasks, ActivityManager.Tasks.Count);
            Assert.Equal(pagesInTask, ActivityManager.Tasks.Last().Count);
            Assert.Equal(flags, TopPage.Intent.Flags);
        }
    }

    [Collection(AndroidHost.Name)]
    public class MenuRoutingTests : RunningAppTest
    {
        /// <summary>
        /// Resolved through the interface and then cast, so the registered menu must be the
        /// concrete BurgerMenuViewModel.
        /// </summary>
        private readonly BurgerMenuViewModel _menu;
        /// <summary>
        /// Counts the menu service's Closed events, so tests can tell which links close the menu.
        /// </summary>
        private int _closed;

        public MenuRoutingTests()
        {
            _menu = (BurgerMenuViewModel)Mvx.Resolve<IBurgerMenuViewModel>();
            ((BurgerMenuService)Mvx.Resolve<IBurgerMenuService>()).Closed += (s, e) => _closed++;
        }

        /// <summary>
        /// Returns the handler's answer: in these tests true means the link loads in place inside
        /// the menu, and false means it was handled some other way.
        /// </summary>
        private bool Load(string query) => _menu.HandleActionForUrlLoad(new Uri("https://shop.example/page?" + query));

        // A normal link navigates to the page as the new root and closes the menu.
        [Fact]
        public void NormalLink_NavigatesAsRoot_AndClosesMenu()
        {
            // A navigating link returns false, and its link_title becomes the new page's Title.
            Assert.False(Load("link_type=normal&link_title=Cart"));

            var page = Assert.Single(Assert.Single(ActivityManager.Tasks));
            Assert.Equal("https://shop.example/page?link_type=normal&link_title=Cart", ((WebWrapperView)page).WebView.Url);
            Assert.Equal("Cart", ((WebWrapperViewModel)TopPage.ViewModel).Title);
            Assert.Equal(ActivityFlags.ClearTop | ActivityFlags.ClearTask, page.Intent.Flags);
            Assert.Equal(1, _closed);
        }

        /// <summary>
        /// A flush link clears the landscape URL and leaves a single page; a modal link then opens
        /// a second page on top with no flags. Each link closes the menu, so the count reaches 2.
        /// </summary>
        [Fact]
        public void FlushAndModalLinks_ResetLandscape_OrOpenOnTop()
        {
            var session = Mvx.Resolve<ISessionHandler>();
            session.LandscapeURL = "https://shop.example/landscape";

            // The menu URL parameter is percent-encoded, as it must be inside a query value.
            Assert.False(Load("link_type=flush&link_left_button_menu_url=https%3A%2F%2Fshop.example%2Fmenu"));
            Assert.Null(session.LandscapeURL);
            Assert.Single(ActivityManager.Tasks.Last());

            Assert.False(Load("link_type=modal"));
            Assert.Equal(2, ActivityManager.Tasks.Last().Count);
            Assert.Equal((ActivityFlags)0, TopPage.Intent.Flags);
            Assert.Equal(2, _closed);
        }

        // Scanner links neither navigate nor close the menu; unknown types close it only.
        [Fact]
        public void ScannerAndUnknownLinks_DoNotNavigate()
        {
            var shown = TopPage;

            // A scanner link returns false and leaves the menu open; an unknown type closes the
            // menu but changes no page.
            Assert.False(Load("link_type=scanner"));
            Assert.Equal(0, _closed);
            Assert.False(Load("link_type=other"));
            Assert.Equal(1, _closed);
            Assert.Same(shown, ActivityManager.Top);
        }

        // Untyped, in-view and any link while loading load in place and clear the flags; the
        // clear-cache option clears the web view cache in any case.
        [Fact]
        public void InPlaceLinks_LoadInMenu_AndClearCacheOption_ClearsCache()
        {
            var shown = TopPage;
            // The page loaded at launch has filled the web view cache, so emptying it below can be
            // observed.
            Assert.NotEmpty(WebView.CachedUrls);

            // link_option holds comma-separated options; "clear-cache" among them empties the
            // cache even though the link loads in place.
            Assert.True(Load("link_type=in-view&link_option=no-bounce,clear-cache"));
            Assert.Empty(WebView.CachedUrls);
            Assert.True(Load("link_title=plain"));

            // SetUrl turns the http address into https and marks the menu as loading; while it is
            // loading, even a normal link loads in place and clears IsLoading.
            _menu.SetUrl("http://shop.example/menu");
            Assert.Equal("https://shop.example/menu", _menu.Url);
            Assert.True(_menu.IsLoading);
            Assert.True(Load("link_type=normal"));
            Assert.False(_menu.IsLoading);
            Assert.Same(shown, ActivityManager.Top);
            Assert.Equal(0, _closed);
        }
    }
}
