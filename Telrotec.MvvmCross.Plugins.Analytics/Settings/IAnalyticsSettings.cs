using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telrotec.MvvmCross.Plugins.Analytics.Settings
{
	/// <summary>
	/// Defines the change options.
	/// </summary>
	public enum AnalyticsSettingChangeAction { Add, Update, Remove, Clear };

	/// <summary>
	/// Defines the interface for the analytics settings provider.
	/// </summary>
	public interface IAnalyticsSettings
	{
		/// <summary>
		/// Gets/Sets a value to use to serialize the object based on Newtonsoft JSON.
		/// </summary>
		Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { get; set; }

		/// <summary>
		/// Gets if the operating system supports roaming.
		/// </summary>
		bool IsRoamingProfile { get; }

		/// <summary>
		/// Gets a list of values that are immutable on Clears.
		/// </summary>
		List<string> KeysNotToClear { get; }

		/// <summary>
		/// Gets a copy of the settings list.
		/// </summary>
		IReadOnlyDictionary<string, string> List { get; }

		/// <summary>
		/// An event that is raised when the settings list changes.
		/// </summary>
		event EventHandler<AnalyticsSettingChangeEventArgs> Changed;

		/// <summary>
		/// Gets the value for the specified key. If the key does not exists the default value will be returned.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns>The type equivalant of the setting without any interpretation.</returns>
		T Get<T>(string key, T defaultValue = default(T));

		/// <summary>
		/// Gets the object base on Type.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		object GetValue(Type type, string key, object defaultValue = null);

		/// <summary>
		/// Gets the value for the specified key. If the key does not exists the default value will be returned.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns>The type equivalant of the setting without any interpretation.</returns>
		T GetRequired<T>(string key);

		/// <summary>
		/// Sets the value for the specified key.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void Set<T>(string key, T value);

		/// <summary>
		/// Sets the object for the specified key.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SetValue(string key, object value);

		/// <summary>
		/// Sets the default value for the specified key, if the key does not exist.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="value"></param>
		/// <returns>true if the value is set, otherwise false</returns>
		bool SetDefault<T>(string key, T value);

		/// <summary>
		/// Removes the specified key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>true if removed false otherwise.</returns>
		bool Remove(string key);

		/// <summary>
		/// Tells whether the specified key exists.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		bool Contains(string key);

		/// <summary>
		/// Clears all the values excluding those specified in KeysNotToClear list.
		/// </summary>
		void Clear();

		/// <summary>
		/// Automatically synchronizes the setting based on the configuration class.
		/// The properties on the object have to be virtual in order to bind.
		/// Only properties with setins and getters are supported for transfer.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		T Bind<T>() where T : INotifyPropertyChanged, new();

		/// <summary>
		/// Binds the specified object to the settings.
		/// </summary>
		/// <param name="obj"></param>
		void Bind(INotifyPropertyChanged obj);

		/// <summary>
		/// Unbinds the specified object from the settings.
		/// </summary>
		/// <param name="obj"></param>
		void UnBind(INotifyPropertyChanged obj);
	}
}
