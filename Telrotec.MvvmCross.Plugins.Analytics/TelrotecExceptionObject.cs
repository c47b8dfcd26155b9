/*
 * Plain record of an error: a sender object plus description, observation and GUID strings.
 */
namespace Telrotec.MvvmCross.Plugins.Analytics
{
    public class TelrotecExceptionObject
    {
        public object Sender;
        public string Description;
        public string Observation;
        public string GUID;
    }
}
