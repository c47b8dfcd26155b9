// TEMPORARY copy so that 004 builds while 003's AnalyticsAbstractSettings is being written on
// another branch. Drop this file (its commit "TEMP AnalyticsAbstractSettings") when that lands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.Analytics.Settings
{
    public abstract class AnalyticsAbstractSettings : IAnalyticsSettings
    {
        public JsonSerializerSettings JsonSerializerSettings { get; set; } = new JsonSerializerSettings();
        public bool IsRoamingProfile => false;
        public List<string> KeysNotToClear { get; } = new List<string>();
        public IReadOnlyDictionary<string, string> List => new Dictionary<string, string>(NativeValues());

        public event EventHandler<AnalyticsSettingChangeEventArgs> Changed;

        public abstract bool Contains(string key);
        protected abstract object NativeGet(Type type, string key);
        protected abstract void NativeSet(Type type, string key, object value);
        protected abstract void NativeRemove(string[] keys);
        protected abstract IDictionary<string, string> NativeValues();

        public T Get<T>(string key, T defaultValue = default(T)) => (T)GetValue(typeof(T), key, defaultValue);

        public object GetValue(Type type, string key, object defaultValue = null)
            => Contains(key) ? NativeGet(Nullable.GetUnderlyingType(type) ?? type, key) : defaultValue;

        public T GetRequired<T>(string key)
            => Contains(key) ? Get<T>(key) : throw new ArgumentException("Setting not found: " + key);

        public void Set<T>(string key, T value) => SetValue(key, value);

        public void SetValue(string key, object value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            var action = Contains(key) ? AnalyticsSettingChangeAction.Update : AnalyticsSettingChangeAction.Add;
            NativeSet(value.GetType(), key, value);
            Changed?.Invoke(this, new AnalyticsSettingChangeEventArgs(action, key, value));
        }

        public bool SetDefault<T>(string key, T value)
        {
            if (Contains(key))
                return false;
            Set(key, value);
            return true;
        }

        public bool Remove(string key)
        {
            if (!Contains(key))
                return false;
            NativeRemove(new[] { key });
            Changed?.Invoke(this, new AnalyticsSettingChangeEventArgs(AnalyticsSettingChangeAction.Remove, key, null));
            return true;
        }

        public void Clear()
        {
            NativeRemove(NativeValues().Keys.Where(k => !KeysNotToClear.Contains(k)).ToArray());
            Changed?.Invoke(this, new AnalyticsSettingChangeEventArgs(AnalyticsSettingChangeAction.Clear, null, null));
        }

        public T Bind<T>() where T : INotifyPropertyChanged, new() => throw new NotSupportedException("Not in the temporary copy");
        public void Bind(INotifyPropertyChanged obj) => throw new NotSupportedException("Not in the temporary copy");
        public void UnBind(INotifyPropertyChanged obj) => throw new NotSupportedException("Not in the temporary copy");

        protected string Serialize(Type type, object value) => JsonConvert.SerializeObject(value, type, JsonSerializerSettings);

        protected object Deserialize(Type type, string value)
            => string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject(value, type, JsonSerializerSettings);
    }
}
