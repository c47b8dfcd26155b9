// Stand-in only, no Android type: the system's activity manager. It creates the activity an intent
// names, runs its lifecycle (and so the Application's lifecycle callbacks), keeps the tasks and
// their back stacks, and honours ClearTop, ClearTask, MultipleTask and NoHistory; it also turns the
// phone (a configuration change). The top activity of the front task has the window focus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public static class ActivityManager
    {
        private static readonly object _lock = new object();
        private static readonly List<List<Activity>> _tasks = new List<List<Activity>>();

        /// <summary>The tasks, front task last, each listing its activities from bottom to top.</summary>
        public static IReadOnlyList<IReadOnlyList<Activity>> Tasks
        {
            get { lock (_lock) return _tasks.Select(t => (IReadOnlyList<Activity>)t.ToArray()).ToArray(); }
        }

        public static Activity Top
        {
            get { lock (_lock) return _tasks.LastOrDefault()?.LastOrDefault(); }
        }

        /// <summary>Makes this manager the one that starts the activities of Context.StartActivity.</summary>
        public static void Install()
        {
            Device.ActivityStarter = (context, intent) => Start(intent);
        }

        /// <summary>Starts the assembly's launcher activity (MainLauncher) as a new task, as the home screen does.</summary>
        public static Activity Launch(Assembly assembly)
        {
            var launcher = assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Context.StartActivity(new Intent(Application.Context, launcher).AddFlags(ActivityFlags.NewTask | ActivityFlags.MultipleTask));
            return Top;
        }

        private static Context Context => Application.Context;

        /// <summary>Ends every activity and task, as when the process is killed.</summary>
        public static void Reset()
        {
            lock (_lock)
            {
                foreach (var activity in _tasks.SelectMany(t => t).Reverse().ToList())
                    Destroy(activity);
                _tasks.Clear();
            }
        }

        /// <summary>
        /// A configuration change, as when the phone is turned: the top activity is destroyed and a
        /// new instance of it, with the same intent, is created in its place.
        /// </summary>
        public static Activity Rotate()
        {
            lock (_lock)
            {
                var task = _tasks.Last();
                var old = task.Last();
                old.IsChangingConfigurations = true;
                old.Paused();
                old.HasWindowFocus = false;
                old.Destroyed();
                var activity = (Activity)Activator.CreateInstance(old.GetType());
                activity.Intent = old.Intent;
                task[task.Count - 1] = activity;
                activity.HasWindowFocus = true;
                activity.Created();
                return activity;
            }
        }

        private static void Start(Intent intent)
        {
            lock (_lock)
            {
                var previous = _tasks.LastOrDefault()?.LastOrDefault();
                List<Activity> task;
                if (_tasks.Count == 0 || intent.Flags.HasFlag(ActivityFlags.MultipleTask))
                    _tasks.Add(task = new List<Activity>());
                else
                    task = _tasks.Last();

                // ClearTask ends the whole task, ClearTop the activities from an earlier instance
                // of the same class up; as on a phone, they go once the new activity is created.
                var cleared = new List<Activity>();
                if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
                    cleared.AddRange(task);
                else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && task.Any(a => a.GetType() == intent.ComponentType))
                    cleared.AddRange(task.Skip(task.FindIndex(a => a.GetType() == intent.ComponentType)));
                // An activity marked NoHistory leaves the stack once another one covers it.
                if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true && !cleared.Contains(previous))
                    cleared.Add(previous);

                if (previous != null && previous.HasWindowFocus)
                {
                    previous.HasWindowFocus = false;
                    previous.Paused();
                }

                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                task.Add(activity);
                activity.HasWindowFocus = true;
                activity.Created();

                if (previous != null && !cleared.Contains(previous))
                    previous.Stopped();
                foreach (var old in cleared.AsEnumerable().Reverse())
                    Destroy(old);
                RemoveFinished();
            }
        }

        /// <summary>Destroys the activities that called Finish, and resumes the new top.</summary>
        internal static void RemoveFinished()
        {
            lock (_lock)
            {
                foreach (var finished in _tasks.SelectMany(t => t).Where(a => a.IsFinishing).ToList())
                    Destroy(finished);
                var top = Top;
                if (top != null && !top.HasWindowFocus)
                {
                    top.Resumed();
                    top.HasWindowFocus = true;
                }
            }
        }

        private static void Destroy(Activity activity)
        {
            if (activity.HasWindowFocus)
                activity.Paused();
            activity.HasWindowFocus = false;
            activity.Destroyed();
            foreach (var task in _tasks)
                task.Remove(activity);
            _tasks.RemoveAll(t => t.Count == 0);
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }
}
