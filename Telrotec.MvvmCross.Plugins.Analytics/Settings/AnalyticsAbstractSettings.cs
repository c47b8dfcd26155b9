using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.Analytics.Settings
{
	/// <summary>
	/// Implements the settings contract over a platform store; the platform class only reads,
	/// writes, removes and lists its native values.
	/// </summary>
	public abstract class AnalyticsAbstractSettings : IAnalyticsSettings
	{
		public JsonSerializerSettings JsonSerializerSettings { get; set; } = new JsonSerializerSettings();

		public virtual bool IsRoamingProfile => false;

		public List<string> KeysNotToClear { get; } = new List<string>();

		public IReadOnlyDictionary<string, string> List => new Dictionary<string, string>(NativeValues());

		public event EventHandler<AnalyticsSettingChangeEventArgs> Changed;

		#region Native store

		public abstract bool Contains(string key);

		/// <summary>
		/// Reads the stored value of the key as the given type.
		/// </summary>
		protected abstract object NativeGet(Type type, string key);

		/// <summary>
		/// Stores the value under the key as the given type.
		/// </summary>
		protected abstract void NativeSet(Type type, string key, object value);

		protected abstract void NativeRemove(string[] keys);

		/// <summary>
		/// Every stored key with its value as text.
		/// </summary>
		protected abstract IDictionary<string, string> NativeValues();

		#endregion

		public T Get<T>(string key, T defaultValue = default(T))
		{
			return (T)GetValue(typeof(T), key, defaultValue);
		}

		public object GetValue(Type type, string key, object defaultValue = null)
		{
			return Contains(key) ? NativeGet(type, key) : defaultValue;
		}

		public T GetRequired<T>(string key)
		{
			if (!Contains(key))
				throw new KeyNotFoundException(String.Format("Setting '{0}' is not set.", key));

			return Get<T>(key);
		}

		public void Set<T>(string key, T value)
		{
			Store(typeof(T), key, value);
		}

		/// <summary>
		/// The value is stored as its own type; a null value as an object.
		/// </summary>
		public void SetValue(string key, object value)
		{
			Store(value == null ? typeof(object) : value.GetType(), key, value);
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
			OnChanged(AnalyticsSettingChangeAction.Remove, key, null);
			return true;
		}

		public void Clear()
		{
			var keys = NativeValues().Keys.Where(x => !KeysNotToClear.Contains(x)).ToArray();
			NativeRemove(keys);
			OnChanged(AnalyticsSettingChangeAction.Clear, null, null);
		}

		#region Binding

		public T Bind<T>() where T : INotifyPropertyChanged, new()
		{
			var obj = new T();
			Bind(obj);
			return obj;
		}

		/// <summary>
		/// Loads the object's stored properties, then writes each one back when it changes.
		/// </summary>
		public void Bind(INotifyPropertyChanged obj)
		{
			foreach (var property in BindableProperties(obj))
			{
				var key = GetKey(property);
				if (Contains(key))
					property.SetValue(obj, NativeGet(property.PropertyType, key));
			}

			obj.PropertyChanged += OnBoundPropertyChanged;
		}

		public void UnBind(INotifyPropertyChanged obj)
		{
			obj.PropertyChanged -= OnBoundPropertyChanged;
		}

		private void OnBoundPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var property = BindableProperties(sender).FirstOrDefault(x => x.Name == e.PropertyName);
			if (property != null)
				Store(property.PropertyType, GetKey(property), property.GetValue(sender));
		}

		/// <summary>
		/// Public properties with a public getter and setter, not marked [Ignore].
		/// </summary>
		private static IEnumerable<PropertyInfo> BindableProperties(object obj)
		{
			return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => x.GetGetMethod() != null && x.GetSetMethod() != null && !x.IsDefined(typeof(IgnoreAttribute), true));
		}

		/// <summary>
		/// A bound property is kept under "TypeName.PropertyName", named by the bound object's type.
		/// </summary>
		private static string GetKey(PropertyInfo property)
		{
			return property.ReflectedType.Name + "." + property.Name;
		}

		#endregion

		#region Serialization

		protected virtual string Serialize(Type type, object value)
		{
			return JsonConvert.SerializeObject(value, type, JsonSerializerSettings);
		}

		protected virtual object Deserialize(Type type, string value)
		{
			return JsonConvert.DeserializeObject(value, type, JsonSerializerSettings);
		}

		#endregion

		/// <summary>
		/// Stores the value and raises Changed with Add for a new key, Update for a known one.
		/// </summary>
		private void Store(Type type, string key, object value)
		{
			var action = Contains(key) ? AnalyticsSettingChangeAction.Update : AnalyticsSettingChangeAction.Add;
			NativeSet(type, key, value);
			OnChanged(action, key, value);
		}

		protected virtual void OnChanged(AnalyticsSettingChangeAction action, string key, object value)
		{
			Changed?.Invoke(this, new AnalyticsSettingChangeEventArgs(action, key, value));
		}
	}
}
