using Firebase.Messaging;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid
{
    /// <summary>
    /// Parse messages from Google.
    /// </summary>
    public class PushMessageUtils : IPushUtils
    {
        public PushMessageUtils()
        {
        }

        /// <summary>
        /// Parse a Firebase remote message into a push message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static PushMessage ParseRemoteMessage(RemoteMessage message)
        {
            var pushMsg = new PushMessage
            {
                SentTime = message.SentTime,
                To = message.To,
                From = message.From,
                MessageType = message.MessageType,
                Message = "No message",
                Parameters = new Dictionary<string, dynamic>()
            };

            // The "message" key fills Message and every other key is copied into Parameters.
            // Without that key, Message stays "No message".
            foreach (var kvp in message.Data)
            {
                if (kvp.Key == "message")
                {
                    pushMsg.Message = kvp.Value;
                }
                else
                {
                    // Data keys are unique and Parameters starts empty, so Add never meets a
                    // duplicate.
                    pushMsg.Parameters.Add(kvp.Key, kvp.Value);
                }
            }

            return pushMsg;
        }

        /// <summary>
        /// Deserialize a push message from its JSON representation.
        /// </summary>
        /// <param name="parametersJson">The custom options.</param>
        /// <returns></returns>
        public PushMessage ParseNotificationDictionary(string parametersJson)
        {
            // Reads the JSON that NotificationSender stores under "pushMessage".
            return JsonConvert.DeserializeObject<PushMessage>(parametersJson);
        }
    }
}
