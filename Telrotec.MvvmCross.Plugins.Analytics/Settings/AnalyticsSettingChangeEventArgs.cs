/*
 * Carries, for one settings-change event, the action taken, the affected key and the value
 * involved. All three are set once in the constructor and are read-only afterwards.
 */
namespace Telrotec.MvvmCross.Plugins.Analytics.Settings
{
    public class AnalyticsSettingChangeEventArgs : System.EventArgs
    {
        public AnalyticsSettingChangeEventArgs(AnalyticsSettingChangeAction action, string key, object value)
        {
            Action = action;
            Key = key;
            Value = value;
        }

        public AnalyticsSettingChangeAction Action { get; private set; }

        public string Key { get; private set; }

        public object Value { get; private set; }
    }
}
