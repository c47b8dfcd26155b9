/*
 * A messenger message that delivers a received push message to subscribers, along with the object
 * that published it.
 */
using MvvmCross.Plugins.Messenger;
using Telrotec.MvvmCross.Plugins.PushNotification;

namespace Telralia.Core.Messages
{
    public class NotificationRecievedMessage
        : MvxMessage
    {
        public NotificationRecievedMessage(object sender, PushMessage message)
            : base(sender)
        {
            Message = message;
        }

        public PushMessage Message { get; set; }
    }
}
