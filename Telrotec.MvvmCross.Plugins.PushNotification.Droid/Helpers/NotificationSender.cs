/*
 * Posts a PushMessage as a tappable notification. First it settles the icon, which is either an
 * explicit resource or the app's manifest icon and is cached in a static field across calls. Then
 * it settles the title: an explicit title wins, then the message's own title, then the app label.
 * When a view model type is given, the whole message is serialized to JSON as the "pushMessage"
 * parameter of an MvvmCross request, and that request becomes an activity intent wrapped in a
 * PendingIntent. Failures in the icon, label or intent steps are logged and do not stop the
 * notification from being shown.
 */
using Android.OS;
using Android.Content.PM;
using Android.App;
using Android.Util;
using Android.Content;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MvvmCross.Droid.Views;
using Telrotec.MvvmCross.Plugins.PushNotification;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public static class NotificationSender
    {
        /// <summary>
        /// Shared by every call; 0 means not yet resolved. Once set, it sticks: a call with iconRes
        /// 42 followed by a call with iconRes -1 still uses 42.
        /// </summary>
        private static int appIconId;

        public static void SendNotification(PushMessage msg, int notificationId, Type viewModelToShow = null, string title = null, int iconRes = -1)
        {
            try
            {
                // -1 is the "no explicit icon" marker and is also the parameter's default.
                if (iconRes != -1)
                {
                    appIconId = iconRes;
                }
                else if (appIconId == 0)
                {
                    // The manifest icon is looked up only while the cache is still 0, so a failed
                    // lookup is retried on the next call.
                    var appInfo = Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName,
                        PackageInfoFlags.MetaData);
                    appIconId = appInfo.Icon;
                }
            }
            catch (Exception ex)
            {
                Log.Error("dk.telrotec.plugin.pushnotification", "Internal GetAppIconId Error: " + ex.ToString());
            }

            // A whitespace-only title counts as absent and does not override the message's title.
            if (!string.IsNullOrWhiteSpace(title))
            {
                msg.Title = title;
            }
            else
            {
                try
                {
                    // Only a null title is replaced; an empty string already on the message is
                    // kept as is.
                    msg.Title = msg.Title ?? NotificationUtilities.GetAppLabel();
                }
                catch (Exception ex)
                {
                    Log.Error("dk.telrotec.plugin.pushnotification", "Internal GetAppLabel Error: " + ex.ToString());
                    msg.Title = string.Empty;
                }
            }

            var nManager =
                (NotificationManager)Application.Context.GetSystemService(Android.Content.Context.NotificationService);

            // Action on click while notifications is displayed
            PendingIntent intent = null;

            try
            {
                if (viewModelToShow != null)
                {
                    var request = new MvxViewModelRequest(viewModelToShow, null, null, null);
                    
                    // Serialized after the title is resolved, so the receiving view model sees the
                    // same title as the notification.
                    var serializedMsgObj = JsonConvert.SerializeObject(msg);

                    request.ParameterValues =
                    new Dictionary<string, string>{
                            {"pushMessage", serializedMsgObj}};

                    var viewModelIntent = Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);
                    // SingleTop reuses the target activity if it is already on top instead of
                    // stacking a new instance.
                    viewModelIntent.AddFlags(ActivityFlags.SingleTop);
                    viewModelIntent.AddFlags(ActivityFlags.IncludeStoppedPackages);
                    // One pending intent per notification id, updated, so each tap opens its own
                    // message.
                    intent = PendingIntent.GetActivity(Application.Context, notificationId, viewModelIntent, PendingIntentFlags.UpdateCurrent);
                }
            }
            catch (Exception ex)
            {
                Log.Error("dk.telrotec.plugin.pushnotification", "Internal CreateContentIntent Error: " + ex.ToString());
            }

            // If no view model was given or intent creation failed, intent is still null and the
            // notification gets no tap action.
            var notification = NotificationBuilder.BuildIntentNotification(msg, intent, appIconId);
            // Posting again with the same notificationId replaces the notification already shown
            // under that id.
            nManager.Notify(notificationId, notification);
            NotificationUtilities.TurnOnScreen();
        }
    }
}
