/*
 * Reply deserialized from the token post: a Status flag and an Identifier string.
 */
using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public class PushTokenResponse
	{
		public PushTokenResponse ()
		{

		}

		public bool Status { get; set; }

		public string Identifier { get; set; }
	}
}
