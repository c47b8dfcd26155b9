using System;
using Android.App;
using Android.OS;
using System.Collections.Generic;
using System.Linq;
using Telrotec.MvvmCross.Plugins.Analytics;

namespace Telrotec.MvvmCross.Plugins.Analytics.Droid
{
    /// <summary>
    /// Last known lifecycle state of a tracked activity.
    /// </summary>
    public enum ActivityState
    {
        Created, Started, Resumed, Paused, Stopped, Destroyed
    }

    /// <summary>
    /// Infers app start and exit from the set of live activities: start when the first activity is
    /// created while none are tracked, exit when the last tracked one is destroyed.
    /// </summary>
    public class ActivityLifecycleCallbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private readonly IAnalytics _analytics;
        private bool _verbose;

        Activity CurrentActivity { get; set; }
        Dictionary<Activity, ActivityState> _activities = new Dictionary<Activity, ActivityState>();

        public ActivityLifecycleCallbacks(IAnalytics analytics)
        {
            _analytics = analytics;
        }

        public bool Verbose
        {
            get { return _verbose; }
            set { _verbose = value; }
        }

        #region IActivityLifecycleCallbacks implementation

        void Application.IActivityLifecycleCallbacks.OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Checked before the activity is added, so only the first creation with an empty set
            // counts as an app start; a splash, never tracked, does not (the page after it would
            // start the app a second time).
            if (_activities.Count == 0 && !activity.LocalClassName.Contains("Splash"))
            {
                // App start
                _analytics.AppStart();
            }

            SetActivityState(activity, ActivityState.Created);
            CurrentActivity = activity;

            // An instance destroyed for a configuration change (rotation) goes once its new one is
            // created.
            foreach (var replaced in _activities.Where(a => a.Value == ActivityState.Destroyed).Select(a => a.Key).ToList())
                _activities.Remove(replaced);
        }

        void Application.IActivityLifecycleCallbacks.OnActivityStarted(Activity activity)
        {
            SetActivityState(activity, ActivityState.Started);
            CurrentActivity = activity;
        }

        void Application.IActivityLifecycleCallbacks.OnActivityResumed(Activity activity)
        {
            SetActivityState(activity, ActivityState.Resumed);
            CurrentActivity = activity;

            if (Verbose)
            {
            }
        }

        void Application.IActivityLifecycleCallbacks.OnActivityPaused(Activity activity)
        {
            SetActivityState(activity, ActivityState.Paused);
        }

        void Application.IActivityLifecycleCallbacks.OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        void Application.IActivityLifecycleCallbacks.OnActivityStopped(Activity activity)
        {
            SetActivityState(activity, ActivityState.Stopped);
        }

        void Application.IActivityLifecycleCallbacks.OnActivityDestroyed(Activity activity)
        {
            SetActivityState(activity, ActivityState.Destroyed);
        }

        #endregion

        void SetActivityState(Activity activity, ActivityState state)
        {
            // Activities whose class name contains "Splash" are never tracked, so they neither
            // start the app count nor keep it alive.
            if (activity.LocalClassName.Contains("Splash")) // Start activity. Do not register.
            {
                return;
            }

            if (Verbose)
            {
            }

            // A destroyed activity is removed, which may empty the set and trigger the exit check
            // below; one destroyed for a configuration change stays until it is created anew.
            if (_activities.ContainsKey(activity))
            {
                _activities[activity] = state;

                if (state == ActivityState.Destroyed && !activity.IsChangingConfigurations)
                {
                    _activities.Remove(activity);
                }
            }
            else
            {
                // An activity first seen in a later state, such as one created before
                // registration, is added with that state.
                _activities.Add(activity, state);
            }

            // Check running activities.
            CheckForRunningActivities();
        }

        /// <summary>
        /// Runs after every state change; any tracked activity, in any state, keeps the app counted
        /// as running.
        /// </summary>
        void CheckForRunningActivities()
        {
            if (Verbose)
            {
            }

            if (_activities.Values.Count == 0)
            {
                // App exit.
                _analytics.AppExit();
            }
        }
    }
}
