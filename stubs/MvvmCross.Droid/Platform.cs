// Stand-in for MvvmCross's Android setup (5.x layout, MvvmCross.Droid.Platform): the app's setup
// and the singleton that runs it once per application.
// Not the real library: plain code written from this project's calls.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Droid.Platform
{
    /// <summary>
    /// The app's setup. Initialize registers the platform services, runs InitializeFirstChance,
    /// the bootstrap actions of the setup's assembly (which load the plugins), creates and
    /// initializes the app, then runs InitializeLastChance.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        /// <summary>The splash screen that asked for the setup, the first top activity.</summary>
        public Activity SplashScreen { get; set; }

        public virtual void Initialize()
        {
            var topActivity = new MvxAndroidLifetimeMonitor { Activity = SplashScreen };
            (ApplicationContext as Application)?.RegisterActivityLifecycleCallbacks(topActivity);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(topActivity);
            Mvx.RegisterSingleton<IMvxPluginManager>(new MvxPluginManager());
            Mvx.RegisterSingleton<IMvxAndroidViewModelRequestTranslator>(new MvxAndroidViewsContainer());
            Mvx.RegisterSingleton<IMvxViewPresenter>(CreateViewPresenter());
            Mvx.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());

            InitializeFirstChance();
            foreach (var type in GetType().Assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract))
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();

            var app = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            InitializeLastChance();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual MvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();

        protected virtual void InitializeFirstChance() { }

        protected virtual void InitializeLastChance() { }
    }

    /// <summary>Follows the activities' lifecycle: the top activity is the one last created or resumed.</summary>
    public class MvxAndroidLifetimeMonitor : Java.Lang.Object, IMvxAndroidCurrentTopActivity, Application.IActivityLifecycleCallbacks
    {
        public Activity Activity { get; internal set; }

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState) { }
        public void OnActivityStopped(Activity activity) { }

        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                Activity = null;
        }
    }

    /// <summary>
    /// One per application: creates the app's setup (SetupType, else the loaded non-abstract
    /// MvxAndroidSetup subclass named "Setup") and initializes it once. A caller on another thread
    /// waits for a running initialization; one made from inside it throws.
    /// </summary>
    public sealed class MvxAndroidSetupSingleton
    {
        private static readonly ConditionalWeakTable<Context, MvxAndroidSetupSingleton> _singletons =
            new ConditionalWeakTable<Context, MvxAndroidSetupSingleton>();

        private readonly object _lock = new object();
        private readonly Context _applicationContext;
        private bool _initializing;
        private bool _initialized;

        private MvxAndroidSetupSingleton(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        /// <summary>The setup class to run; set by a host, else found by name.</summary>
        public static Type SetupType { get; set; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
            => _singletons.GetValue(applicationContext.ApplicationContext ?? applicationContext, c => new MvxAndroidSetupSingleton(c));

        /// <summary>Initializes the setup for the splash screen, which is then the top activity.</summary>
        public void InitializeFromSplashScreen(Activity splashScreen)
        {
            _splashScreen = splashScreen;
            EnsureInitialized();
        }

        private Activity _splashScreen;

        public void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;
                if (_initializing)
                    throw new InvalidOperationException("Multiple initialize calls made");
                _initializing = true;
                try
                {
                    var setup = CreateSetup();
                    setup.SplashScreen = _splashScreen;
                    setup.Initialize();
                    _initialized = true;
                }
                finally
                {
                    _initializing = false;
                }
            }
        }

        private MvxAndroidSetup CreateSetup()
        {
            var type = SetupType ?? Android.StandIn.Device.LoadedTypes().FirstOrDefault(t => t.Name == "Setup" && !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t));
            if (type == null)
                throw new InvalidOperationException("No Setup class found");
            return (MvxAndroidSetup)Activator.CreateInstance(type, _applicationContext);
        }
    }
}
