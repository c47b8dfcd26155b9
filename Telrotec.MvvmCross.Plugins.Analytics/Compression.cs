using System;
using System.Collections.Generic;
using System.Net.Http;

using MvvmCross.Platform;

using Telrotec.MvvmCross.Plugins.Analytics.Models;
using Telrotec.MvvmCross.Plugins.Analytics.Services;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
    public class Compression
    {
        /// <summary>
        /// Compress runs gzip over the UTF-8 bytes of str and returns them as Base64 text;
        /// Decompress takes that Base64 text and returns the original string.
        /// </summary>
        public static string Zip(string str, System.IO.Compression.CompressionMode compressionMode)
        {
            var compress = compressionMode == System.IO.Compression.CompressionMode.Compress;
            var bytes = compress ? System.Text.Encoding.UTF8.GetBytes(str) : Convert.FromBase64String(str);

            using (var msi = new System.IO.MemoryStream(bytes))
            using (var mso = new System.IO.MemoryStream())
            {
                // Compressing writes through the GZipStream into mso; decompressing reads through
                // it from msi.
                using (var gs = new System.IO.Compression.GZipStream(compress ? mso : msi, compressionMode))
                {
                    if (compress) msi.CopyTo(gs); else gs.CopyTo(mso);
                }

                // Read after the gzip stream is disposed, so all its output has been flushed into
                // mso.
                var buffer = mso.ToArray();
                return compress ? Convert.ToBase64String(buffer) : System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }
        }
    }
}
