// Stand-in for the Java types of Mono.Android that the project uses: Java.Lang (Object, Integer,
// ICharSequence), Java.Util (Locale) and Java.Util.Zip (ZipFile, ZipEntry).
// Not the real binding: plain .NET code written from the project's calls.
using System;
using System.Globalization;
using System.IO.Compression;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of the Java-backed types; here nothing lies behind it but the .NET object.</summary>
    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        /// <summary>A boxed Java integer unboxes to int.</summary>
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
    }

    public sealed class Integer : Object
    {
        private readonly int _value;

        public Integer(int value)
        {
            _value = value;
        }

        public int IntValue() => _value;

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Text, plain or styled; ToString gives the characters.</summary>
    public interface ICharSequence { }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string _language;

        public Locale(string language)
        {
            _language = language;
        }

        public string DisplayLanguage => CultureInfo.GetCultureInfo(_language).EnglishName;
    }
}

namespace Java.Util.Zip
{
    /// <summary>Reads the entries of a zip file (such as an installed package).</summary>
    public class ZipFile : Java.Lang.Object
    {
        private readonly ZipArchive _archive;

        public ZipFile(string name)
        {
            _archive = System.IO.Compression.ZipFile.OpenRead(name);
        }

        /// <summary>The entry of that name, or null.</summary>
        public ZipEntry GetEntry(string name)
        {
            var entry = _archive.GetEntry(name);
            return entry == null ? null : new ZipEntry(entry.LastWriteTime.ToUnixTimeMilliseconds());
        }

        public void Close() => _archive.Dispose();
    }

    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(long time)
        {
            Time = time;
        }

        /// <summary>Modification time, milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; }
    }
}
