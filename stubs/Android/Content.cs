// Stand-in for Mono.Android's Android.Content (Context, Intent, shared preferences),
// Android.Content.PM (the package manager) and Android.Preferences: the members the project calls.
// Device and package values come from Android.StandIn.Device. Not the real binding: plain code
// written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>
    /// The app's view of the device: one process, so preferences, system services and package
    /// data are shared by every context.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";

        private Resources _resources;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public string PackageName => Device.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);

        public Resources Resources => _resources ??= new Resources();

        public Resources.Theme Theme => Resources.NewTheme();

        /// <summary>
        /// The mode is ignored here, while on Android 7.0 and later the modes other than Private
        /// throw a SecurityException.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        /// <summary>The process's service of that name (NotificationService, PowerService, TelephonyService), else null.</summary>
        public Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(name);

        /// <summary>Hands the intent to the host (see Device.ActivityStarter).</summary>
        public void StartActivity(Intent intent) => Device.StartActivity(this, intent);
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        IncludeStoppedPackages = 0x20,
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    /// <summary>Names the activity class to start, with flags and string extras.</summary>
    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        /// <summary>
        /// The context is ignored and only the class is kept, whereas on Android this constructor
        /// builds the intent's component from the context's package name and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>The activity class the intent names.</summary>
        public Type ComponentType { get; }

        public ActivityFlags Flags { get; set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public interface ISharedPreferences : IDisposable
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    /// <summary>
    /// A named store of typed values, kept for the life of the process. Reading a value as
    /// another type than it was stored as throws InvalidCastException.
    /// </summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        /// <summary>
        /// Stores live only in memory for the process, unlike Android, which writes each store to
        /// an XML file in the app's data directory so its values outlive a restart.
        /// </summary>
        private static readonly Dictionary<string, SharedPreferences> _stores = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static SharedPreferences Open(string name)
        {
            lock (_stores)
            {
                if (!_stores.TryGetValue(name, out var store))
                    _stores[name] = store = new SharedPreferences();
                return store;
            }
        }

        public IDictionary<string, object> All
        {
            get { lock (_values) return new Dictionary<string, object>(_values); }
        }

        public bool Contains(string key)
        {
            lock (_values) return _values.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private T Get<T>(string key, T defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? (T)value : defValue;
        }

        /// <summary>Collects changes; Commit applies them in the order made.</summary>
        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _store;
            private readonly List<(string Key, object Value, bool Remove)> _changes = new List<(string, object, bool)>();

            public Editor(SharedPreferences store)
            {
                _store = store;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Add((key, null, true));
                return this;
            }

            public bool Commit()
            {
                lock (_store._values)
                {
                    foreach (var change in _changes)
                    {
                        if (change.Remove || change.Value == null)
                            _store._values.Remove(change.Key);
                        else
                            _store._values[change.Key] = change.Value;
                    }
                }
                _changes.Clear();
                // Always true here, while Android's Commit returns false when writing the store to
                // disk fails.
                return true;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes.Add((key, value, false));
                return this;
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public int Icon { get; set; }
        public string SourceDir { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    /// <summary>Knows the one installed package, the app's own (Device.PackageName).</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored here, while on Android the MetaData flag adds the manifest's
        /// meta-data to the returned info.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            return new ApplicationInfo { PackageName = packageName, Icon = Device.AppIcon, SourceDir = Device.SourceDir };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = Device.VersionName, VersionCode = Device.VersionCode };
        }

        public string GetApplicationLabel(ApplicationInfo info)
        {
            Check(info.PackageName);
            return Device.AppLabel;
        }

        private static void Check(string packageName)
        {
            if (packageName != Device.PackageName)
                throw new NameNotFoundException(packageName);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>The app's default store, named after its package.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}
