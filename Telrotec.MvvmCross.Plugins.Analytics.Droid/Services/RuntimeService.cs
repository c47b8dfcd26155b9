/*
 * Defines an Android bound service whose binder hands the service instance back to clients, and
 * which, acting as activity lifecycle callbacks, reports app start, exit, suspend and resume for
 * each activity created, destroyed, paused or resumed, resolving the analytics singleton from
 * MvvmCross on every call. Started, stopped and saved-state events are ignored.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using MvvmCross.Platform;
using Telrotec.MvvmCross.Plugins.Analytics.Droid.Services;

namespace Telrotec.MvvmCross.Plugins.Analytics.Droid.Services
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public ServiceConnectedEventArgs()
        {
        }

        public Android.OS.IBinder Binder
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Lets a bound client reach the RuntimeService directly; IsBound is a flag for callers to set,
    /// as nothing here changes it.
    /// </summary>
    public class RuntimeServiceBinder : Android.OS.Binder
    {
        protected RuntimeService service;

        public RuntimeServiceBinder(RuntimeService service)
        {
            this.service = service;
        }

        public RuntimeService Service
        {
            get { return service; }
        }

        public bool IsBound
        {
            get;
            set;
        }
    }

    [Service]
    public class RuntimeService : Service, Application.IActivityLifecycleCallbacks
    {
        private Android.OS.IBinder _binder;
        /// <summary>
        /// Starts with an empty delegate so raising the event never needs a null check.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged = delegate { };

        public RuntimeService()
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override Android.OS.IBinder OnBind(Intent intent)
        {
            // A new binder is made on each bind and replaces any earlier one in _binder.
            _binder = new RuntimeServiceBinder(this);
            return _binder;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region Application.IActivityLifecycleCallbacks implementation

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            // These callbacks fire per activity, so with several activities AppStart and AppExit
            // are reported once for each, not once per app run.
            var runtimeAnalytics = Mvx.Resolve<IAnalytics>() as DroidAnalytics;
            runtimeAnalytics.AppStart();
        }

        public void OnActivityDestroyed(Activity activity)
        {
            var runtimeAnalytics = Mvx.Resolve<IAnalytics>() as DroidAnalytics;
            runtimeAnalytics.AppExit();
        }

        public void OnActivityPaused(Activity activity)
        {
            var runtimeAnalytics = Mvx.Resolve<IAnalytics>() as DroidAnalytics;
            runtimeAnalytics.AppSuspend();
        }

        public void OnActivityResumed(Activity activity)
        {
            var runtimeAnalytics = Mvx.Resolve<IAnalytics>() as DroidAnalytics;
            runtimeAnalytics.AppResume();
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }
        #endregion
    }
}
