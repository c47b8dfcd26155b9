/*
 * Builds Android notifications from a PushMessage with sound, vibration, the default notification
 * ringtone and high priority. The timestamp is the message's SentTime or, if that is absent, the
 * current UTC time in epoch milliseconds. The persistent variant has no tap action and is marked
 * ongoing. The intent variant attaches a PendingIntent and cancels itself when tapped.
 */
using Android.App;
using Android.Media;
using Android.Support.V4.App;
using System;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public class NotificationCompatBuilder
    {
        public NotificationCompatBuilder()
        {
        }

        public static Notification BuildPersistentNotification(PushMessage message, int icon)
        {
            var builder = new NotificationCompat.Builder(Application.Context);
            // SentTime is nullable; the fallback gives milliseconds since 1970 UTC, the same unit
            // SetWhen expects.
            long timeStamp = message.SentTime != null ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.UtcNow);

            var notification = builder.SetSmallIcon(icon)
                .SetContentTitle(message.Title)
                .SetContentText(message.Message)
                .SetWhen(timeStamp)
                .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetPriority((int)NotificationPriority.High)
                .Build();

            // OR-ing after Build keeps the flags the builder already set; OngoingEvent keeps the
            // notification from being swiped away, so it stays until cancelled by code.
            notification.Flags |= NotificationFlags.OngoingEvent;
            return notification;
        }

        /// <summary>
        /// pendingIntent may be null, in which case tapping the notification opens nothing.
        /// </summary>
        public static Notification BuildIntentNotification(PushMessage message, PendingIntent pendingIntent, int icon)
        {
            NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context);
            long timeStamp = message.SentTime != null ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.UtcNow);

            Notification notification = builder.SetSmallIcon(icon)
                .SetContentTitle(message.Title)
                .SetContentText(message.Message)
                .SetContentIntent(pendingIntent)
                .SetWhen(timeStamp)
                .SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetPriority((int)NotificationPriority.High)
                .Build();

            // AutoCancel removes the notification from the shade as soon as the user taps it.
            notification.Flags |= NotificationFlags.AutoCancel;

            return notification;
        }
    }
}
