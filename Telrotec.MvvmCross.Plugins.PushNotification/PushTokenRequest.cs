/*
 * Body for posting a push token; RestService also signs its properties in alphabetical order.
 */
using System;
using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public class PushTokenRequest
	{
		public PushTokenRequest ()
		{

		}

		public string Bundle { get; set; }

		public string Type { get; set; }

		public string Token { get; set; }
	}
}
