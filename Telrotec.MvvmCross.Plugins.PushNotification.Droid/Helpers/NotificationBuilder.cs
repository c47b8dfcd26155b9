/*
 * Builds the two kinds of push notification: a persistent one marked as ongoing, and one that
 * fires a pending intent when tapped. Both methods use the native Notification.Builder from
 * JellyBean onward and hand older devices to NotificationCompatBuilder. They then add options
 * gated by API level. The displayed time comes from the message's sent time, or from the current
 * time in milliseconds when none is given.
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
    public class NotificationBuilder
    {
        public NotificationBuilder()
        {
        }

        /// <summary>
        /// The icon is passed to SetSmallIcon as a drawable resource id, and the notification is
        /// built from the application context rather than a caller's context.
        /// </summary>
        public static Notification BuildPersistentNotification(PushMessage message, int icon)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
            {
                // We are the previous API, so just use the backwards-compatible support library builder
                return NotificationCompatBuilder.BuildPersistentNotification(message, icon);
            }

            // Example: a message with no SentTime on an API 21 device gets the current time as its
            // timestamp, has that time hidden, plays the default notification sound and is grouped
            // under the app label.
            long timeInMillis = message.SentTime.HasValue ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.Now);

            // Sound and vibrate are requested through the defaults; on API 21 and up an explicit
            // default notification sound is also set further down.
            var builder = new Notification.Builder(Application.Context)
                         .SetSmallIcon(icon)
                         .SetContentTitle(message.Title)
                         .SetContentText(message.Message)
                         .SetWhen(timeInMillis)
                         .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate)
                         .SetPriority((int)NotificationPriority.High);

            // API level 17 - If no time is specified by the push notification, then don't show the time.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                if (message.SentTime == null)
                {
                    // Hides the fallback timestamp, so a time the message never carried is not
                    // shown to the user.
                    builder = builder.SetShowWhen(false);
                }
            }

            // API level 21
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                // Groups notifications under the app label so that several pushes from this app
                // can be bundled together by the system.
                builder = builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                                 .SetGroup(NotificationUtilities.GetAppLabel());
            }

            var notification = builder.Build();

            // OngoingEvent keeps the user from dismissing it, unlike the AutoCancel flag used for
            // intent notifications.
            notification.Flags |= NotificationFlags.OngoingEvent; // Persistent
            return notification;
        }

        /// <summary>
        /// Same steps as the persistent build, except that the pending intent is attached as the
        /// content intent and the finished notification is dismissible.
        /// </summary>
        public static Notification BuildIntentNotification(PushMessage message, PendingIntent pendingIntent, int icon)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
            {
                // We are the previous API, so just use the backwards-compatible support library builder
                return NotificationCompatBuilder.BuildIntentNotification(message, pendingIntent, icon);
            }

            long timeInMillis = message.SentTime.HasValue ? message.SentTime.Value : NotificationUtilities.TimeInMillis(DateTime.Now);

            var builder = new Notification.Builder(Application.Context)
                                         .SetSmallIcon(icon)
                                         .SetContentTitle(message.Title)
                                         .SetContentText(message.Message)
                                         .SetContentIntent(pendingIntent)
                                         .SetWhen(timeInMillis)
                                         .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate)
                                         .SetPriority((int)NotificationPriority.High);

            // API level 17 - If no time is specified by the push notification, then don't show the time.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                if (message.SentTime == null)
                {
                    builder = builder.SetShowWhen(false);
                }
            }

            // API level 21
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                builder = builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                                 .SetGroup(NotificationUtilities.GetAppLabel());
            }
               
            var notification = builder.Build();

            // AutoCancel removes the notification once the user taps it and the pending intent
            // fires.
            notification.Flags |= NotificationFlags.AutoCancel; // Manual Dismiss / Gets removed when started via push notification
            return notification;
        }
    }
}
