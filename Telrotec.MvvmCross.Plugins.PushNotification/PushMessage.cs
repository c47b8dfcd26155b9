/*
 * Plain data holder for a received push: addressing, type, title and text, an optional SentTime,
 * and a free-form Parameters dictionary.
 */
using System.Collections.Generic;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public class PushMessage
	{
		public PushMessage ()
		{
		}

	    public string To { get; set; }

	    public string From { get; set; }

	    public string MessageType { get; set; }

	    public long? SentTime { get; set; }

	    public string Title { get; set; }

	    public string Message { get; set; }

	    public Dictionary<string,object> Parameters { get; set; }
	}
}
