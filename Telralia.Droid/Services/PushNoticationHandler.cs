/*
 * Installs the custom received handler on the push notification plugin. The plugin must already be
 * registered, or Resolve fails.
 */
using System;
using Telralia.Core.Services;
using Telralia.Droid.Custom;
using MvvmCross.Platform;
using Telrotec.MvvmCross.Plugins.PushNotification;

namespace Telralia.Droid.Services
{
    public class PushNoticationHandler : IPushNoticationHandler
    {
		public void Setup()
		{
			var pushNotificationPlugin = Mvx.Resolve<IPushNotification>();
			pushNotificationPlugin.PushNotificationReceivedHandler = new CustomPushNotificationReceivedHandler();

			Console.WriteLine("Push notification handler setup completed.");
		}
    }
}
