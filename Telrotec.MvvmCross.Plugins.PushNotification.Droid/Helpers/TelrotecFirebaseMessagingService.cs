using System;
using System.Linq;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
	/// <summary>
	/// Not exported: only the in-process Firebase receiver may start this service.
	/// </summary>
	[Service(Exported = false)]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class TelrotecFirebaseMessagingService : FirebaseMessagingService
    {
		ISessionManager _sessionManager;    
		MvxAsyncCommand<RemoteMessage> _invokeMessageReceivedCommand;

        public TelrotecFirebaseMessagingService()
        {
        }

        // Runs through an async command, so this override returns before the message is handled.
        public override void OnMessageReceived(RemoteMessage message)
        {
            if (InvokeMessageReceivedCommand.CanExecute(message))
                InvokeMessageReceivedCommand.Execute(message);
        }

        public ICommand InvokeMessageReceivedCommand
        {
            get
            {
                // Created lazily and then reused, so every message goes through the same command;
                // a message arriving while another is handled runs alongside it.
                _invokeMessageReceivedCommand = _invokeMessageReceivedCommand ??
                    new MvxAsyncCommand<RemoteMessage>(DoInvokeMessageReceivedCommandAsync, allowConcurrentExecutions: true);
                return _invokeMessageReceivedCommand;
            }
        }

        // All failures, including setup and parsing, are caught and logged so a bad message never
        // crashes the service.
        async System.Threading.Tasks.Task DoInvokeMessageReceivedCommandAsync(RemoteMessage message)
        {
            PushMessage msg;

            try
            {
                // Needs to be ensured since service is called when app closed
                await MvxAndroidSetupSingletonUtility.SafeEnsureInitialized(this);

                /*
                Fixes:
                #PushNotifications
                - If the app is Terminated/Removed, the push notification will send back to the user with the "message is undelivered or session expired" error, and the user is not being able to launch the app from there.
                - Appears to happen on SOME Android 10 devices
                */
                

                msg = PushMessageUtils.ParseRemoteMessage(message);    

                // Send Notification
            	if (Mvx.CanResolve<ISessionManager>())
                {
                    // Kept in a field because SendMessage reads SingleNotification from it
                    // afterwards.
                    _sessionManager = Mvx.Resolve<ISessionManager>();

					// A registered handler takes the message alone and no system notification is
					// shown; when ISessionManager cannot be resolved the message is dropped with
					// nothing shown.
					if (_sessionManager.PushNotificationReceivedHandler != null)
                    {
                        Log.Info("dk.telrotec.plugin.pushnotification", "PushNotificationReceivedHandler found. Sending push notification there.");
                        _sessionManager.PushNotificationReceivedHandler.DidReceiveNotification(msg);
                        return;
                    }
                    else
                    {
                        Log.Info("dk.telrotec.plugin.pushnotification", "PushNotificationReceivedHandler not found. Handling push notification here.");
                        SendMessage(msg);
                    }
                }                	
            }
            catch (Exception ex)
            {
                Log.Error("dk.telrotec.plugin.pushnotification", "OnMessageReceived Error: " + ex.ToString());
            }
        }  

        void SendMessage(PushMessage message)
        {           
            // Messages without a body text are ignored and no notification is posted.
            if (message.Message != null)
            {               
                try
                {
                    // The target screen is read from the "ViewModelToShow" preference as a type
                    // name; a missing or unresolvable name throws and is logged below.
                    var sharedPreferences = Application.Context.GetSharedPreferences("ViewModelToShow",FileCreationMode.Private);
                    var currentViewModelString = sharedPreferences?.GetString("ViewModelToShow", string.Empty);

                    var currentViewModelType = Type.GetType(currentViewModelString ?? string.Empty);
               
                    if (currentViewModelType == null){
                        throw new Exception("Cannot find viewModel to show for push notificaiton: TViewModel is null");
                    }

                    // Force notification for singel notification flag is set, if not create a unique id for the notification 
                    int uniqueNotificationId = _sessionManager.SingleNotification ? 1 : new Random().Next(1, 32767);

                    // Posting under a fixed id of 1 replaces the previous notification, while a
                    // random id in 1..32766 lets notifications pile up.
                    NotificationSender.SendNotification(message, uniqueNotificationId, currentViewModelType,null, -1);
                }
                catch (Exception ex)
                {
                    Log.Error("dk.telrotec.plugin.pushnotification", "Internal SendMessage Error: " + ex.ToString());
                }
            }
        }
    }
}
