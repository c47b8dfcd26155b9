// Stand-in for Mono.Android's Android.OS, Android.Util, Android.Net, Android.Media,
// Android.Telephony and Android.Locations: the members the project calls. Device values come from
// Android.StandIn.Device. Not the real binding: plain code written from the callers.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.OS
{
    /// <summary>Only the codes the project names; any level converts from its number.</summary>
    public enum BuildVersionCodes
    {
        JellyBean = 16,
    }

    public static class Build
    {
        public static string Brand => Device.Brand;
        public static string Model => Device.Model;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.SdkInt;
            public static string Release => Device.Release;
        }
    }

    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    [Flags]
    public enum WakeLockFlags
    {
        Full = 0x1a,
        AcquireCausesWakeup = 0x10000000,
    }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>Whether the screen is on; a wake lock that causes wake-up turns it on.</summary>
        public bool IsInteractive { get; set; }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(this, levelAndFlags);

        public class WakeLock : Java.Lang.Object
        {
            private readonly PowerManager _manager;
            private readonly WakeLockFlags _flags;

            internal WakeLock(PowerManager manager, WakeLockFlags flags)
            {
                _manager = manager;
                _flags = flags;
            }

            public bool IsHeld { get; private set; }

            /// <summary>Held until released; the timeout only caps how long (no timer runs here).</summary>
            public void Acquire(long timeout)
            {
                IsHeld = true;
                if (_flags.HasFlag(WakeLockFlags.AcquireCausesWakeup))
                    _manager.IsInteractive = true;
            }

            public void Release() => IsHeld = false;
        }
    }
}

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
    }

    /// <summary>Writes each line to the console and keeps it, like the device log, for a host to read.</summary>
    public static class Log
    {
        private static readonly List<(LogPriority Priority, string Tag, string Message)> _entries =
            new List<(LogPriority, string, string)>();

        public static IReadOnlyList<(LogPriority Priority, string Tag, string Message)> Entries
        {
            get { lock (_entries) return _entries.ToArray(); }
        }

        public static void Debug(string tag, string msg) => Write(LogPriority.Debug, tag, msg);
        public static void Info(string tag, string msg) => Write(LogPriority.Info, tag, msg);
        public static void Error(string tag, string msg) => Write(LogPriority.Error, tag, msg);

        private static void Write(LogPriority priority, string tag, string msg)
        {
            lock (_entries)
                _entries.Add((priority, tag, msg));
            Console.WriteLine(priority.ToString().Substring(0, 1) + "/" + tag + ": " + msg);
        }
    }

    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>Pixels per dp.</summary>
        public float Density { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        /// <summary>A value in the given unit as pixels.</summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
            => unit == ComplexUnitType.Px ? value : value * metrics.Density;
    }

    /// <summary>The attributes of one element of a layout file.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
    }

    /// <summary>
    /// Stand-in only: attributes as a layout inflater (or a host) reads them from an element,
    /// e.g. ("app:sc_border_width", "2dp"). A name's prefix is ignored when looked up.
    /// </summary>
    public class XmlAttributeSet : IAttributeSet
    {
        private readonly (string Name, string Value)[] _attributes;

        public XmlAttributeSet(params (string Name, string Value)[] attributes)
        {
            _attributes = attributes;
        }

        public int AttributeCount => _attributes.Length;
        public string GetAttributeName(int index) => _attributes[index].Name;
        public string GetAttributeValue(int index) => _attributes[index].Value;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _value;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    public static class RingtoneManager
    {
        /// <summary>The settings address of the device's default sound of that type.</summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
            => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string SimCountryIso => Device.SimCountryIso;
    }
}

namespace Android.Locations
{
    /// <summary>Arguments of a location provider's status change.</summary>
    public class StatusChangedEventArgs : EventArgs { }
}
