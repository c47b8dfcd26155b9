using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;

using MvvmCross.Platform;

using Telrotec.MvvmCross.Plugins.Analytics.Models;
using Telrotec.MvvmCross.Plugins.Analytics.Services;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
    /// <summary>
    /// Error-report record; GUID is a string field that nothing here fills in.
    /// </summary>
    public class TelrotecExceptionObject
    {
        public object Sender;
        public string Description;
        public string Observation;
        public string GUID;
    }

    public class Compression
    {
        /// <summary>
        /// Runs gzip over UTF-8 bytes of str in the given mode and returns the result as UTF-8
        /// text.
        /// </summary>
        public static string Zip(string str, System.IO.Compression.CompressionMode compressionMode)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(str);

            using (var msi = new System.IO.MemoryStream(bytes))
            using (var mso = new System.IO.MemoryStream())
            {
                // The GZipStream reads from msi, so the input is handled as the decompression
                // source.
                using (var gs = new System.IO.Compression.GZipStream(msi, compressionMode))
                {
                    gs.CopyTo(mso);
                }

                // Read after the gzip stream is disposed, so all its output has been flushed into
                // mso.
                var buffer = mso.ToArray();
                return System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Count());
            }
        }
    }
}
