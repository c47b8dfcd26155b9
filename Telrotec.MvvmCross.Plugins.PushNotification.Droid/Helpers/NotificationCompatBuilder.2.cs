/*
 * Fallback that NotificationBuilder uses on devices below JellyBean, building the same two
 * notification kinds with the support library's NotificationCompat.Builder. It has no API-gated
 * extras: nothing hides the timestamp, and no explicit sound or group is set. Its defaults are
 * lights and vibrate rather than sound and vibrate.
 */
using System;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public class NotificationCompatBuilder
    {
        public NotificationCompatBuilder()
        {
        }

        public static Notification BuildPersistentNotification(PushMessage message, int icon)
        {
            // Falls back to the current time in milliseconds when the message carries no sent
            // time.
            long timeInMillis = message.SentTime.HasValue ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.Now);

            // NotificationDefaults is a flags enum, so the combined value is cast to int for the
            // compat builder's SetDefaults.
            var builder = new NotificationCompat.Builder(Application.Context)
                                         .SetSmallIcon(icon)
                                         .SetContentTitle(message.Title)
                                         .SetContentText(message.Message)
                                         .SetWhen(timeInMillis)
                                         .SetDefaults((int)(NotificationDefaults.Lights | NotificationDefaults.Vibrate))
                                         .SetPriority((int)NotificationPriority.High);

            var notification = builder.Build();

            // NoClear keeps the notification through a clear-all and is the persistence flag used
            // here in place of OngoingEvent.
            notification.Flags |= NotificationFlags.NoClear; // Persistent

            return notification;
        }

        public static Notification BuildIntentNotification(PushMessage message, PendingIntent pendingIntent, int icon)
        {
            long timeInMillis = message.SentTime.HasValue ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.Now);

            var builder = new NotificationCompat.Builder(Application.Context)
                                         .SetSmallIcon(icon)
                                         .SetContentTitle(message.Title)
                                         .SetContentText(message.Message)
                                         .SetContentIntent(pendingIntent)
                                         .SetWhen(timeInMillis)
                                         .SetDefaults((int)(NotificationDefaults.Lights | NotificationDefaults.Vibrate))
                                         .SetPriority((int)NotificationPriority.High);
               
            var notification = builder.Build();

            // As in NotificationBuilder, AutoCancel drops the notification once it is tapped.
            notification.Flags |= NotificationFlags.AutoCancel; // Manual Dismiss / Gets removed when started via push notification     

            return notification;
        }
    }
}
