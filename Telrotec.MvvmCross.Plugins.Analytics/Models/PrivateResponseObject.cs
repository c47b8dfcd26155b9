/*
 * Holds a reply's Status string, for replies that RestService parses as JSON.
 */
namespace Telrotec.MvvmCross.Plugins.Analytics.Models
{
    public class PrivateResponseObject
    {
        public string Status { get; set; }
    }
}
