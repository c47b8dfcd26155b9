/*
 * Static helpers shared by the notification code. They convert times to epoch milliseconds, look
 * up the app's display label, turn an MvvmCross view model type into an Android intent, start an
 * activity from the application context and briefly wake the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using System;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public class NotificationUtilities
    {
        public NotificationUtilities()
        {
        }

        public enum NotificationState
        {
            Foreground,
            Background,
            Stopped
        }

        public static long TimeInMillis(DateTime time)
        {
            // The value is first converted to UTC and fractional milliseconds are truncated. For
            // example, 1970-01-01 00:00:01.5 UTC gives 1000.
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static string GetAppLabel()
        {
            var pm = Application.Context.PackageManager;
            ApplicationInfo ai = null;

            try
            {
                // A failed lookup is only written to the console; ai then stays null and the
                // fallback below is used.
                ai = pm.GetApplicationInfo(Application.Context.ApplicationInfo.PackageName, 0);
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException ex)
            {
                Console.WriteLine("PushNotification GetAppLabel Error: " + ex.ToString());
            }

            // Returns the literal "Notification" when the application info could not be read.
            return ai != null ? pm.GetApplicationLabel(ai) : "Notification";
        }

        public static Intent CreateIntentFromViewModel(Type vm)
        {
            // The request carries no parameters, so the resulting intent opens the view model
            // without any message data.
            var request = new MvxViewModelRequest(vm, null, null, null);
            return Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);
        }

        public static void StartActivityFromIntent(Intent intent)
        {
            // The activity is started from the application context, not from any current activity.
            Application.Context.StartActivity(intent);
        }

        public static void TurnOnScreen(int millis = 3000)
        {
            // Helper way to wake screen if sleeping
            var powerManager = (Android.OS.PowerManager)Application.Context.GetSystemService(Android.Content.Context.PowerService);
            // A full wake lock with AcquireCausesWakeup lights the screen and keyboard, not just
            // the CPU.
            var wakeLock = powerManager.NewWakeLock(Android.OS.WakeLockFlags.Full | Android.OS.WakeLockFlags.AcquireCausesWakeup, "ScreenOnTag");
            // The timeout releases the lock after millis, 3000 by default, i.e. three seconds.
            // AcquireCausesWakeup turns the screen on when the lock is acquired.
            wakeLock.Acquire(millis);
        }
    }
}
