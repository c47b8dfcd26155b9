/*
 * Sets up the Android side of analytics: on construction it fills the shared configuration with
 * package, device and locale details, registers a lifecycle tracker on the application of the
 * current top activity, reads a build date from the installed package, and hooks three sources of
 * unhandled exceptions. Each handler builds a message, tags it with a fresh id and hands it to
 * both SaveException and TrackUnhandledException. Plugin.Load registers the settings, an assembly
 * lookup and one DroidAnalytics instance with the MvvmCross container.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.Analytics.Droid.Settings;
using Telrotec.MvvmCross.Plugins.Analytics.Models;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using Application = Android.App.Application;
using CrossPlatform = Telrotec.MvvmCross.Plugins.Analytics;

namespace Telrotec.MvvmCross.Plugins.Analytics.Droid
{
    public class DroidAnalytics : CrossPlatform.Analytics
    {
        private ActivityLifecycleCallbacks _activityLifecycle;

        public DroidAnalytics()
        {
            if (VerboseDebug)
            {
                
            }

            // Setup runs before the exception hooks are attached, so anything SetupAnalytics
            // throws outside its try block leaves the constructor without passing through the
            // handlers below.
            SetupAnalytics();
            AppDomain.CurrentDomain.UnhandledException += HandleForegroundException;
            // The Android runtime raises this for exceptions that reach it, while
            // UnobservedTaskException reports faulted tasks whose exception was never read.
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += HandleBackgroundException;
            TaskScheduler.UnobservedTaskException += HandleUnobservedTaskException;
        }

        protected void SetupAnalytics()
        {
            var info = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            var telephonyManager = (Android.Telephony.TelephonyManager) Application.Context.GetSystemService(Context.TelephonyService);

            Configuration = new AnalyticsConfiguration
            {
                AppName = GetAppLabel(Application.Context),
                AppIdentifier = Application.Context.PackageName,
                AppVersion = info.VersionName,
                DeviceOS = "Android (" + Android.OS.Build.Brand + ")",
                DeviceOSVersion = Android.OS.Build.VERSION.Release,
                DeviceModel = Android.OS.Build.Model,
                SimLangauge = "Sim Language: " + telephonyManager.SimCountryIso,
                Langauge = "Language: " + Application.Context.Resources.Configuration.Locale.DisplayLanguage,
            };

            string CURRENT_TAG = "dk.telrotec.analytics.droid";

            try
            {
                // Callbacks are registered through an Activity's Application, so tracking depends
                // on MvvmCross already knowing a top activity; with none current, lifecycle events
                // are silently not tracked, and resolve failures are logged under CURRENT_TAG
                // instead of propagating.
                _activityLifecycle = new ActivityLifecycleCallbacks(this);

                var current = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

                if (current?.Activity != null && _activityLifecycle != null)
                {
                    current.Activity.Application.RegisterActivityLifecycleCallbacks(_activityLifecycle);
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(CURRENT_TAG, "Setup exception: " + ex);
            }

            // Set the build time.
            BuildDate = AssemblyLookup.ApplicationInfoBuildDate()?.ToUniversalTime();
            Android.Util.Log.Info(CURRENT_TAG, "BuildDate: " + BuildDate);
        }

        private void HandleForegroundException(object sender, UnhandledExceptionEventArgs e)
        {
            if (VerboseDebug)
            {
            }

            // The same id goes to the saved record and the tracked event so the two can be
            // matched.
            var eventId = Guid.NewGuid().ToString();
            var exceptionMessage = $"Unhandled Foreground exception. ExceptionObject: {e.ExceptionObject}";

            SaveException(sender, exceptionMessage, e.IsTerminating ? "Is Terminating" : "Is not Terminating", eventId);
            TrackUnhandledException(sender, exceptionMessage, e.IsTerminating ? "Is Terminating" : "Is not Terminating", eventId, "HandleForegroundException");
        }

        private void HandleBackgroundException(object sender, Android.Runtime.RaiseThrowableEventArgs e)
        {
            if (VerboseDebug)
            {
            }

            var eventId = Guid.NewGuid().ToString();
            var exceptionMessage = $"Unhandled Background exception. Exception message: {e.Exception?.Message}. Inner exception message {e.Exception?.InnerException?.Message}. Source: {e.Exception?.Source}. StackTrace: {e.Exception?.StackTrace}";

            SaveException(sender, exceptionMessage, e.Handled ? "Handled" : "Unhandled", eventId);
            TrackUnhandledException(sender, exceptionMessage, e.Handled ? "Handled" : "Unhandled", eventId, "HandleBackgroundException");
        }

        private void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            if (VerboseDebug)
            {
            }

            var eventId = Guid.NewGuid().ToString();
            var exceptionMessage = $"Unhandled UnobservedTask exception. Exception message: {e.Exception?.Message}. Source: {e.Exception?.Source}. StackTrace: {e.Exception?.StackTrace}";

            // Walks the whole inner chain, appending each exception with its depth; a task
            // exception wrapping one that wraps another adds levels 1 and 2.
            Exception innerException = e.Exception?.InnerException;
            int innerExceptionLevel = 0;

            while (innerException != null)
            {
                innerExceptionLevel++;
                exceptionMessage = $"{exceptionMessage}. InnerException inception level {innerExceptionLevel}: InnerException message: {innerException?.Message}. Source: {innerException?.Source}. StackTrace: {innerException.StackTrace}";
                innerException = innerException.InnerException;
            }

            SaveException(sender, exceptionMessage, e.Observed ? "Observed" : "Unobserved", eventId);
            TrackUnhandledException(sender, exceptionMessage, e.Observed ? "Observed" : "Unobserved", eventId, "HandleUnobservedTaskException");
        }

        public static string GetAppLabel(Context pContext)
        {
            var packageManager = pContext.PackageManager;
            ApplicationInfo applicationInfo = null;

            try
            {
                applicationInfo = packageManager.GetApplicationInfo(pContext.ApplicationInfo.PackageName, 0);
            }
            catch (PackageManager.NameNotFoundException)
            {
            }

            // Falls back to "Unknown app name" when the package manager cannot find the package.
            return applicationInfo != null ? packageManager.GetApplicationLabel(applicationInfo) : "Unknown app name";
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // RegisterType builds a new AssemblyLookup on each resolve, while both singletons are
            // constructed right here, so DroidAnalytics' setup and exception hooks run when the
            // plugin loads, after the settings are registered.
            Mvx.RegisterType<IAssemblyLookup, AssemblyLookup>();
            Mvx.RegisterSingleton<IAnalyticsSettings>(Mvx.IocConstruct<AnalyticsSettingsImpl>());
            Mvx.RegisterSingleton<IAnalytics>(Mvx.IocConstruct<DroidAnalytics>());
        }
    }
}
