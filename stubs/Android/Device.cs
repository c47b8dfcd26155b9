// Stand-in only, no Android type: the device and the installed package that the Android stand-in
// reports (Build, PackageManager, Play services, display, locale, SIM). A host program or a test
// sets these values; Reset() puts the defaults back. Started activities are handed to the host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;

namespace Android.StandIn
{
    public static class Device
    {
        public static int SdkInt { get; set; }
        public static string Model { get; set; }
        public static string Brand { get; set; }
        public static string Release { get; set; }
        public static string PackageName { get; set; }
        public static string AppLabel { get; set; }
        public static int AppIcon { get; set; }
        public static string VersionName { get; set; }
        public static int VersionCode { get; set; }
        /// <summary>Path of the installed package file (ApplicationInfo.SourceDir).</summary>
        public static string SourceDir { get; set; }
        public static string SimCountryIso { get; set; }
        /// <summary>Language code of the device locale, e.g. "en".</summary>
        public static string Language { get; set; }
        /// <summary>Display density: pixels per dp.</summary>
        public static float Density { get; set; }
        /// <summary>What Play services answer to an availability check (ConnectionResult).</summary>
        public static int PlayServicesStatus { get; set; }

        /// <summary>Called with each intent an app starts, e.g. by a host that creates the activity.</summary>
        public static Action<Context, Intent> ActivityStarter { get; set; }

        private static readonly List<Intent> _startedIntents = new List<Intent>();
        private static Dictionary<string, Java.Lang.Object> _services;

        public static IReadOnlyList<Intent> StartedIntents
        {
            get { lock (_startedIntents) return _startedIntents.ToArray(); }
        }

        static Device()
        {
            Reset();
        }

        public static void Reset()
        {
            SdkInt = 28;
            Model = "Stand-in phone";
            Brand = "standin";
            Release = "9";
            PackageName = "com.example.app";
            AppLabel = "App";
            AppIcon = 0x7f030000;
            VersionName = "1.0";
            VersionCode = 1;
            SourceDir = null;
            SimCountryIso = "dk";
            Language = "en";
            Density = 1f;
            PlayServicesStatus = 0;
            ActivityStarter = null;
            // The system services start afresh: no notifications posted, screen off.
            _services = new Dictionary<string, Java.Lang.Object>
            {
                [Context.NotificationService] = new NotificationManager(),
                [Context.PowerService] = new PowerManager(),
                [Context.TelephonyService] = new TelephonyManager(),
            };
            lock (_startedIntents)
                _startedIntents.Clear();
        }

        /// <summary>The types of the process's loaded assemblies, where the system looks for the app's classes.</summary>
        public static IEnumerable<Type> LoadedTypes()
            => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            });

        internal static Java.Lang.Object GetSystemService(string name)
            => _services.TryGetValue(name, out var service) ? service : null;

        internal static void StartActivity(Context context, Intent intent)
        {
            lock (_startedIntents)
                _startedIntents.Add(intent);
            ActivityStarter?.Invoke(context, intent);
        }
    }
}
