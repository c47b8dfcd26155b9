/*
 * Contract for turning a notification's JSON text into a PushMessage.
 */
using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public interface IPushUtils
	{
		PushMessage ParseNotificationDictionary (string parametersJson);
	}
}
