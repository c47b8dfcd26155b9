using Android.OS;

namespace Telrotec.Utils.Droid
{
    public static class Utils
    {
        /// <summary>
        /// True when the device runs the given API level or a later one.
        /// </summary>
        public static bool IsMinimumAndroidVersion(int apiLevel)
        {
            return (int) Build.VERSION.SdkInt >= apiLevel;
        }
    }
}
