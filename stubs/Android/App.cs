// Stand-in for Mono.Android's Android.App (Application, Activity, Service, Dialog, notifications,
// pending intents, the service attributes) and Android.Support.V4.App.NotificationCompat: the
// members the project calls, with the lifecycle methods a host calls. Not the real binding: plain
// code written from the callers.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        private static Context _context;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The process's application; a host may set its own, else a plain one is made.</summary>
        public static Context Context
        {
            get => LazyInitializer.EnsureInitialized(ref _context, () => new Application());
            set => _context = value;
        }

        /// <summary>The app's main-thread context; here a posted action runs on the thread pool.</summary>
        public static SynchronizationContext SynchronizationContext { get; } = new SynchronizationContext();

        public override Context ApplicationContext => this;

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var callback in callbacks)
                call(callback);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStopped(Activity activity);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>
    /// A screen. A host creates it for an intent (Intent) and calls its lifecycle methods, each of
    /// which reports to the application's registered lifecycle callbacks.
    /// </summary>
    public class Activity : Context
    {
        private readonly List<Dialog> _dialogs = new List<Dialog>();

        public Intent Intent { get; set; }

        public Application Application => ApplicationContext as Application;

        /// <summary>Whether the activity's window has the input focus (set by the host).</summary>
        public bool HasWindowFocus { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>Whether the activity is being destroyed only to be created anew (a configuration change).</summary>
        public bool IsChangingConfigurations { get; internal set; }

        public string LocalClassName => GetType().Name;

        /// <summary>The dialogs shown over this activity.</summary>
        public IReadOnlyList<Dialog> Dialogs
        {
            get { lock (_dialogs) return _dialogs.ToArray(); }
        }

        /// <summary>Asks for the activity to be closed; the host then destroys it.</summary>
        public void Finish()
        {
            IsFinishing = true;
            Android.StandIn.ActivityManager.RemoveFinished();
        }

        /// <summary>The view the activity shows.</summary>
        public Android.Views.View ContentView { get; private set; }

        public void SetContentView(Android.Views.View view) => ContentView = view;

        // The host's lifecycle calls.
        internal void Created()
        {
            OnCreate(null);
            OnStart();
            OnResume();
        }

        private bool _stopped;

        internal void Paused() => OnPause();

        internal void Resumed()
        {
            if (_stopped)
                OnStart();
            _stopped = false;
            OnResume();
        }

        internal void Stopped()
        {
            _stopped = true;
            OnStop();
        }

        internal void Destroyed()
        {
            if (!_stopped)
                OnStop();
            OnDestroy();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Dispatch(c => c.OnActivityDestroyed(this));

        internal void AddDialog(Dialog dialog)
        {
            lock (_dialogs)
                _dialogs.Add(dialog);
        }

        private void Dispatch(Action<Application.IActivityLifecycleCallbacks> call) => Application?.Dispatch(call);
    }

    public class Service : Context
    {
        public virtual void OnCreate() { }

        /// <summary>The binder clients get; none for a service that is only started.</summary>
        public virtual IBinder OnBind(Intent intent) => null;

        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Dialog : Java.Lang.Object
    {
        private readonly Context _context;

        public Dialog(Context context)
        {
            _context = context;
        }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            (_context as Activity)?.AddDialog(this);
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    public enum NotificationPriority
    {
        Default = 0,
        High = 1,
    }

    [Flags]
    public enum NotificationFlags
    {
        OngoingEvent = 0x2,
        AutoCancel = 0x10,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
    }

    /// <summary>
    /// An intent to start an activity later, on the app's behalf (e.g. on a notification tap). As
    /// the system does, it keeps one per activity and request code: asking again gives the one made
    /// first, with its first intent unless UpdateCurrent puts the new one in.
    /// </summary>
    public class PendingIntent : Java.Lang.Object
    {
        private static readonly Dictionary<(Type, int), PendingIntent> _made = new Dictionary<(Type, int), PendingIntent>();

        private PendingIntent(int requestCode, Intent intent)
        {
            RequestCode = requestCode;
            Intent = intent;
        }

        public int RequestCode { get; }
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_made)
            {
                if (!_made.TryGetValue((intent.ComponentType, requestCode), out var pending))
                    _made[(intent.ComponentType, requestCode)] = pending = new PendingIntent(requestCode, intent);
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    pending.Intent = intent;
                return pending;
            }
        }
    }

    /// <summary>What a notification shows and does; the builders fill it.</summary>
    public class Notification : Java.Lang.Object
    {
        public int Icon { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public long When { get; set; }
        public bool ShowWhen { get; set; } = true;
        public PendingIntent ContentIntent { get; set; }
        public NotificationDefaults Defaults { get; set; }
        public int Priority { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public string Group { get; set; }
        public NotificationFlags Flags { get; set; }

        public class Builder
        {
            private readonly Notification _n = new Notification();

            public Builder(Context context) { }

            public Builder SetSmallIcon(int icon) { _n.Icon = icon; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetWhen(long when) { _n.When = when; return this; }
            public Builder SetShowWhen(bool show) { _n.ShowWhen = show; return this; }
            public Builder SetDefaults(NotificationDefaults defaults) { _n.Defaults = defaults; return this; }
            public Builder SetPriority(int priority) { _n.Priority = priority; return this; }
            public Builder SetSound(Android.Net.Uri sound) { _n.Sound = sound; return this; }
            public Builder SetGroup(string group) { _n.Group = group; return this; }

            public Notification Build() => (Notification)_n.MemberwiseClone();
        }
    }

    /// <summary>Keeps every notification posted, in order, for a host to read.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly List<(int Id, Notification Notification)> _posted = new List<(int, Notification)>();

        public IReadOnlyList<(int Id, Notification Notification)> Posted
        {
            get { lock (_posted) return _posted.ToArray(); }
        }

        public void Notify(int id, Notification notification)
        {
            lock (_posted)
                _posted.Add((id, notification));
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.App;
    using Android.Content;

    public static class NotificationCompat
    {
        /// <summary>The support library's builder: the same notification, defaults given as int.</summary>
        public class Builder
        {
            private readonly Notification.Builder _builder;

            public Builder(Context context)
            {
                _builder = new Notification.Builder(context);
            }

            public Builder SetSmallIcon(int icon) { _builder.SetSmallIcon(icon); return this; }
            public Builder SetContentTitle(string title) { _builder.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { _builder.SetContentText(text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { _builder.SetContentIntent(intent); return this; }
            public Builder SetWhen(long when) { _builder.SetWhen(when); return this; }
            public Builder SetDefaults(int defaults) { _builder.SetDefaults((NotificationDefaults)defaults); return this; }
            public Builder SetSound(Android.Net.Uri sound) { _builder.SetSound(sound); return this; }
            public Builder SetPriority(int priority) { _builder.SetPriority(priority); return this; }

            public Notification Build() => _builder.Build();
        }
    }
}
