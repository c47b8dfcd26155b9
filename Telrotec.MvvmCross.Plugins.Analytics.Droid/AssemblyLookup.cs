using System;
using System.Reflection;
using System.IO;
using Android.Content.PM;
using Java.Util.Zip;
using Android.Content;
using Android.App;

namespace Telrotec.MvvmCross.Plugins.Analytics.Droid
{
    public class AssemblyLookup : IAssemblyLookup 
    {
        private readonly Assembly _assembly;

        public AssemblyLookup(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// Follows the auto-versioning convention where Build counts days since 1 January 2000 and
        /// Revision counts seconds since midnight divided by two; Build 100 with Revision 1800
        /// gives 10 April 2000 at 01:00.
        /// </summary>
        public DateTime GetBuildDate()
        {
            Version version = _assembly.GetName().Version;
            return new DateTime(2000, 1, 1)
                .AddDays(version.Build).AddSeconds(version.Revision * 2);
        }

        public static DateTime GetAnalyticsBuildDate()
        {
            Version version = typeof(Analytics).Assembly.GetName().Version;
            return new DateTime(2000, 1, 1)
                .AddDays(version.Build).AddSeconds(version.Revision * 2);
        }

        public static DateTime GetExecutingAssemblyBuildDate()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return new DateTime(2000, 1, 1)
                .AddDays(version.Build).AddSeconds(version.Revision * 2);
        }


        /// <summary>
        /// Reads only the first 2048 bytes; offset 60 of the DOS header holds the PE header
        /// position, and the linker's seconds-since-1970 stamp sits 8 bytes past it, so a header
        /// placed beyond the bytes read makes BitConverter throw.
        /// </summary>
        public static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            var bytes = new byte[2048];

            Stream s = Stream.Null;

            try
            {
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                s.Read(bytes, 0, bytes.Length);
            }
            finally
            {
                // s starts as Stream.Null so that, if opening the file throws, there is still an
                // object here to close.
                if (s != null)
                    s.Close();
            }

            var headerPos = BitConverter.ToInt32(bytes, c_PeHeaderOffset);
            var linkTimeStampOffset = BitConverter.ToInt32(bytes, headerPos + c_LinkerTimestampOffset);

            var linkTimeStampUtc = new DateTime(1970, 1, 1, 0, 0, 0);

            linkTimeStampUtc = linkTimeStampUtc.AddSeconds(linkTimeStampOffset);

            var localTimeZone = TimeZoneInfo.Local;

            // Only the whole-hour part of the local offset is added.
            linkTimeStampUtc = linkTimeStampUtc.AddHours(
               localTimeZone.GetUtcOffset(linkTimeStampUtc).Hours);

            return linkTimeStampUtc;
        }

        public static DateTime AssemblyLastModified()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            FileInfo fileInfo = new FileInfo(executingAssembly.Location);
            return fileInfo.LastWriteTime;
        }

        /// <summary>
        /// Any failure, including a package without a classes.dex entry, is caught and yields null.
        /// </summary>
        public static DateTime? ApplicationInfoBuildDate()
        {
            try
            {
                var appInfo = Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, 0);
                var zf = new ZipFile(appInfo.SourceDir);
                var ze = zf.GetEntry("classes.dex");
                var dateTime = FromJavaTime(ze.Time);
                zf.Close();
                return dateTime;
            }
            catch (Exception)
            {
                
            }

            return null;
        }

        /// <summary>
        /// 86,400,000 milliseconds gives 2 January 1970, UTC.
        /// </summary>
        public static DateTime FromJavaTime(long unixTimeMillis)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(unixTimeMillis);
        }
    }
}
