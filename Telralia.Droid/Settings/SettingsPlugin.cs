using System;
using Android.App;
using Android.Content;
using Android.Preferences;
using MvvmCross.Platform;
using Telrotec.Settings.Core;

namespace Telralia.Droid.Settings
{
	/// <summary>
	/// Registers ISettings on the app's default shared preferences, after the serializer that
	/// BasePlugin registers.
	/// </summary>
	public class SettingsPlugin : BasePlugin
	{
		public override void Load()
		{
			base.Load();
			Mvx.RegisterSingleton<ISettings>(() => new DroidSettings(Mvx.Resolve<ISettingsSerializer>()));
		}
	}

	/// <summary>
	/// Every value is stored as the serializer's string, so it reads back as the type asked for.
	/// </summary>
	public class DroidSettings : ISettings
	{
		private readonly ISettingsSerializer _serializer;

		public DroidSettings(ISettingsSerializer serializer)
		{
			_serializer = serializer;
		}

		private static ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(Application.Context);

		public void Set(string key, object value)
		{
			var editor = Preferences.Edit();
			// A null value has nothing to store, so it removes the key.
			if (value == null)
				editor.Remove(key);
			else
				editor.PutString(key, _serializer.Serialize(value.GetType(), value));
			editor.Commit();
		}

		public T Get<T>(string key, T defaultValue = default)
		{
			var preferences = Preferences;
			if (!preferences.Contains(key))
				return defaultValue;
			return (T)_serializer.Deserialize(typeof(T), preferences.GetString(key, null));
		}

		public bool Contains(string key)
		{
			return Preferences.Contains(key);
		}

		public bool Remove(string key)
		{
			if (!Contains(key))
				return false;
			var editor = Preferences.Edit();
			editor.Remove(key);
			editor.Commit();
			return true;
		}
	}
}
