/*
 * Turns an incoming push message into an Android notification and, when the app is in focus, also
 * publishes it on the MvvmCross messenger. Each message runs through a lazily created async
 * command that allows concurrent executions. The handler first makes sure MvvmCross setup has run
 * for the current top activity. It then reads the name of the view model to open from shared
 * preferences, picks a notification id and calls SendNotification. SendNotification fills in the
 * icon and title, wraps the message as JSON in a view model request intent and posts it. Most
 * failures are logged instead of thrown.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Telralia.Core.Messages;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Telralia.Droid.Custom
{
	public class CustomPushNotificationReceivedHandler : IPushNotificationReceivedHandler
	{
		private const string logTag = "IxnoVex.Droid.Custom.PushNotification";
		/// <summary>
		/// Used both as the shared preferences file name and as the key inside it that holds the
		/// view model type name.
		/// </summary>
		private const string EXTRA_VIEWMODEL_KEY = "ViewModelToShow";
		/// <summary>
		/// Used when the plugin asks for a single notification, so each new one replaces the
		/// previous one.
		/// </summary>
		private const int NOTIFICATION_ID = 1;

		private MvxAsyncCommand<PushMessage> _invokeMessageReceivedCommand;

		public void DidReceiveNotification(PushMessage message)
		{
			// The command allows concurrent executions, so a message arriving while another is
			// handled is not dropped.
			if (InvokeMessageReceivedCommand.CanExecute(message))
			{
				InvokeMessageReceivedCommand.Execute(message);
			}
		}

		public ICommand InvokeMessageReceivedCommand
		{
			get
			{
				// Created on first access and reused afterwards.
				_invokeMessageReceivedCommand = _invokeMessageReceivedCommand ?? new MvxAsyncCommand<PushMessage>(DoInvokeMessageReceivedCommandAsync, allowConcurrentExecutions: true);
				return _invokeMessageReceivedCommand;
			}
		}

		private async Task DoInvokeMessageReceivedCommandAsync(PushMessage message)
		{
			try
			{
				var top = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

				try
				{
					// A failure here is only logged, so the notification is still posted.
					await MvxAndroidSetupSingletonUtility.SafeEnsureInitialized(top.Activity);
				}
				catch (Exception ex)
				{
					Log.Error(logTag, "OnMessageReceived Error: " + ex.ToString());
				}

				// The notification is posted whether or not the app has focus. The messenger
				// publish below is in addition to it.
				SendMessage(message);

				//if teh app is in focus, also publish the message on the local bus
				if (top.Activity != null && top.Activity.HasWindowFocus)
				{
					var messenger = Mvx.Resolve<IMvxMessenger>();
					messenger.Publish(new NotificationRecievedMessage(this, message));
				}
			}
			catch (Exception ex)
			{
				Log.Error(logTag, "OnMessageReceived Error: " + ex.ToString());
			}
		}

		void SendMessage(PushMessage message)
		{
			if (message.Message != null)
			{
				try
				{
					var pref = Application.Context.GetSharedPreferences(EXTRA_VIEWMODEL_KEY, FileCreationMode.Private);
					// The stored value must resolve through Type.GetType. If it doesn't, the
					// exception below is logged and no notification is posted.
					var viewModelToShowString = pref?.GetString(EXTRA_VIEWMODEL_KEY, string.Empty);
					var typeToShow = Type.GetType(viewModelToShowString ?? string.Empty);
					if (typeToShow == null)
					{
						throw new Exception("Cannot find viewModel to show for push notificaiton: TViewModel is null");
					}

					var pushNotificationPlugin = Mvx.Resolve<IPushNotification>();
					// Otherwise a random id from 1 to 32766 lets several notifications show side
					// by side.
					var notificationId = pushNotificationPlugin.SingleNotification ? NOTIFICATION_ID : new Random().Next(1, 32767);

					Log.Info(logTag, "Publishing notification");
					SendNotification(message, notificationId, typeToShow);
				}
				catch (Exception ex)
				{
					Log.Error(logTag, "Internal SendMessage Error: " + ex.ToString());
				}
			}
			else
			{
				Log.Error(logTag, "PushNotification Message is null");
			}
		}

		/// <summary>
		/// If iconRes is -1, the application icon is used. If title is empty, the message's own
		/// title is kept, falling back to the app label.
		/// </summary>
		public static void SendNotification(PushMessage msg, int notificationId, Type viewModelToShow = null, string title = null, int iconRes = -1)
		{
			int intIconRes = 0;

			try
			{
				// If reading the application info fails, the icon stays 0.
				if (iconRes != -1)
				{
					intIconRes = iconRes;
				}
				else if (intIconRes == 0)
				{
					var applicationInformation = Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
					intIconRes = applicationInformation.Icon;
				}
			}
			catch (Exception ex)
			{
				Log.Error("dk.telrotec.plugin.pushnotification", "Internal GetAppIconId Error: " + ex.ToString());
			}

			// An explicit title overwrites the message's title. Otherwise only a null title is
			// replaced.
			if (!string.IsNullOrWhiteSpace(title))
			{
				msg.Title = title;
			}
			else
			{
				try
				{
					//we treat the label of the for all notifcations.
					msg.Title = msg.Title ?? NotificationUtilities.GetAppLabel();
				}
				catch (Exception ex)
				{
					Log.Error("dk.telrotec.plugin.pushnotification", "Internal GetAppLabel Error: " + ex.ToString());
					msg.Title = string.Empty;
				}
			}

			var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

			//create a pending intent so the app is started when the notification is clicked
			PendingIntent pendingIntent = null;

			try
			{
				if (viewModelToShow != null)
				{
					// The whole message goes to the target view model as JSON under the
					// pushMessage parameter.
					var request = new MvxViewModelRequest(viewModelToShow, null, null, null);
					string json = JsonConvert.SerializeObject(msg);
					request.ParameterValues = new Dictionary<string, string>()
					{
						{"pushMessage", json }
					};

					var intent = Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);

					// SingleTop reuses the activity if it is already on top instead of starting
					// another instance.
					intent.AddFlags(ActivityFlags.SingleTop);
					intent.AddFlags(ActivityFlags.IncludeStoppedPackages);

					// The notification id as request code, and UpdateCurrent, give each
					// notification its own PendingIntent with this message's extras.
					pendingIntent = PendingIntent.GetActivity(Application.Context, notificationId, intent, PendingIntentFlags.UpdateCurrent);
				}
			}
			catch (Exception ex)
			{
				Log.Error("dk.telrotec.plugin.pushnotification", "Internal CreateContentIntent Error: " + ex.ToString());
			}

			// pendingIntent stays null when no view model type was given or building the intent
			// failed.
			var notification = NotificationBuilder.BuildIntentNotification(msg, pendingIntent, intIconRes);

			notificationManager.Notify(notificationId, notification);

			NotificationUtilities.TurnOnScreen(3000);
		}
	}
}
