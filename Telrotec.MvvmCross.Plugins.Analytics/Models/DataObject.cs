/*
 * Wraps one list of key/value analytics fields together with the UTC moment it was built and a
 * flag that sends it only to the private server.
 */
using System.Collections.Generic;

namespace Telrotec.MvvmCross.Plugins.Analytics.Models
{
    public class DataObject
    {
        private readonly System.DateTime _timeStamp;

        public DataObject(List<KeyValuePair<string, string>> data)
        {
            Data = data;
            // The time is fixed when the object is built, not when it is sent, so queued records
            // keep their creation time.
            _timeStamp = System.DateTime.UtcNow;
        }

        public DataObject(List<KeyValuePair<string, string>> data, bool privateServerOnly)
            : this(data)
        {
            PrivateServerOnly = privateServerOnly;
        }
		
        public List<KeyValuePair<string, string>> Data { get; set; }

        public bool PrivateServerOnly { get; set; }

        /// <summary>
        /// Every record not kept for the private server goes out as public form fields.
        /// </summary>
        public bool PublicServerOnly => !PrivateServerOnly;

        public KeyValuePair<string, string> TimeStamp
        {
            get
            {
                // Formatted with DateTime.ToString, so the text follows the current culture's
                // format. The pair is separate from Data and is not added to it here.
                return new KeyValuePair<string, string>("Time", _timeStamp.ToString());
            }
        }
    }
}
