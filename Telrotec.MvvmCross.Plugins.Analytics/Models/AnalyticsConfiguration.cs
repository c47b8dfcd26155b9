/*
 * Holds the analytics plugin's settings: on/off switches, timing and queue limits, server
 * addresses, app and device descriptors, and a client id. The constructor loads the client id from
 * the IAnalyticsSettings store resolved through Mvx, or creates it there, so IAnalyticsSettings
 * must be registered before an instance is built. All other values start from the defaults below
 * and may be changed by callers.
 */
using System;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using MvvmCross.Platform;

namespace Telrotec.MvvmCross.Plugins.Analytics.Models
{
    public class AnalyticsConfiguration
    {
        public AnalyticsConfiguration()
        {
            // The store is resolved on every construction, so each instance reads the same
            // persisted key instead of keeping its own id.
            var s = Mvx.Resolve<IAnalyticsSettings>();
            ClientId = s.Get<string>("TelrotecAnalyticsClientId", null);
            if (string.IsNullOrEmpty(ClientId))
            {
                // A missing or empty id is replaced by a new upper-case GUID, so later instances
                // find it in the store and reuse it.
                s.Set<string>("TelrotecAnalyticsClientId", Guid.NewGuid().ToString().ToUpper());
                // The id is read back after Set, so ClientId holds what the store kept rather than
                // the local GUID.
                ClientId = s.Get<string>("TelrotecAnalyticsClientId", null);
            }
        }
        
		public const string PluginVersion = "1";

        /// <summary>
        /// Only this class can set it, and no shown code does, so it stays 500.
        /// </summary>
        public int StackLimit { get; private set; } = 500;

        public bool TrackingEnabled { get; set; } = true;

        public int DispatchInterval { get; set; } = 10;
        
		public bool ReportUncaughtExceptions { get; set; } = true;

        /// <summary>
        /// Built from PrivateApiVersion when the object is created, so the path segment is "v1"
        /// unless a caller sets a different address.
        /// </summary>
        public string PrivateLoggingServer { get; set; } = string.Format("https://collector.example/{0}/logging.php", PrivateApiVersion);
        
		public bool LogToPrivate { get; set; } = true;

		public const string PrivateApiVersion = "v1";

        public string GoogleTrackingId { get; set; } = "UA-XXXXXXXX-X";

        public string GoogleLoggingServer { get; set; } = "https://ssl.google-analytics.com/collect";
        
		public string GoogleValidationServer { get; set; } = "https://www.google-analytics.com/debug/collect";

        public int GoogleProtocolVersion { get; private set; } = 1;

        public bool LogToGoogle { get; set; } = true;

		/// <summary>
		/// Starts empty, and the constructor body always overwrites it, because property
		/// initializers run before the constructor body.
		/// </summary>
		public string ClientId { get; private set; } = string.Empty;

		public string SimLangauge { get; set; } = "NONE";

		public string Langauge { get; set; } = "NONE";

		public string AppName { get; set; } = "NONE";

		public string AppVersion { get; set; } = "NONE";

		public string AppIdentifier { get; set; } = "NONE";

		public string DeviceOS { get; set; } = "NONE";

		public string DeviceOSVersion { get; set; } = "NONE";

		public string DeviceModel { get; set; } = "NONE";
		
		public bool UsingGoogleValidationServer { get; set; }

        public string UserId { get; set; }	
    }
}
