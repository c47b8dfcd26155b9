/*
 * Stores analytics settings in the app's default SharedPreferences, implementing the native get,
 * set, remove and list operations of the abstract settings base. Reads open the preferences for
 * one call and dispose them; writes and removals go through UoW, which opens an editor, runs the
 * change and commits it before disposing both. Bool, int, long, float and string values use the
 * matching typed preference, and every other type is stored as a string through Serialize and
 * Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using Android.Content;
using Android.Preferences;

namespace Telrotec.MvvmCross.Plugins.Analytics.Droid.Settings
{
    public class AnalyticsSettingsImpl : AnalyticsAbstractSettings
    {
        /// <summary>
        /// Returns a reference to the ISharedPreferences instance for this app
        /// taking care of opening an Android context if needed.
        /// 
        /// Remember, you must manage the lifecycle of the return value yourself.
        /// </summary>
        /// <returns>The preferences.</returns>
        private ISharedPreferences GetPreferences()
        {
            // Using the application context lets preferences be read with no activity running.
            var context = Application.Context.ApplicationContext;
            return PreferenceManager.GetDefaultSharedPreferences(context);
        }

        /// <summary>
        /// Unit of work manager for the DroidSettings. Opens preferences and editor and handles updates.
        /// Then closes preferences and editor.
        /// </summary>
        /// <param name="doWork">Do work.</param>
        private void UoW(Action<ISharedPreferences, ISharedPreferencesEditor> doWork)
        {
            using (var prefs = GetPreferences())
            using (var editor = prefs.Edit())
            {
                doWork(prefs, editor);
                // Commit writes synchronously, before the using blocks dispose the editor and
                // preferences.
                editor.Commit();
            }
        }

        #region AbstractSettings implementation

        public override bool Contains(string key)
        {
            using (var prefs = GetPreferences())
                return prefs.Contains(key);
        }

        protected override object NativeGet(Type type, string key)
        {
            object result;

            using (var prefs = GetPreferences())
            {
                // A missing key yields false, 0 or an empty string; the type asked for must match
                // the one written, since Android's typed getters throw on a value stored as
                // another type, and a double, for instance, falls to the default branch and is
                // kept as a serialized string.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        result = prefs.GetBoolean(key, default(bool));
                        break;

                    case TypeCode.Int32:
                        result = prefs.GetInt(key, default(int));
                        break;

                    case TypeCode.Int64:
                        result = prefs.GetLong(key, default(long));
                        break;

                    case TypeCode.Single:
                        result = prefs.GetFloat(key, default(float));
                        break;

                    case TypeCode.String:
                        result = prefs.GetString(key, string.Empty);
                        break;

                    default:
                        result = Deserialize(type, prefs.GetString(key, string.Empty));
                        break;
                }
            }

            return result;
        }

        protected override void NativeSet(Type type, string key, object value)
        {
            UoW((prefs, editor) =>
            {
                // The casts unbox exactly, so value must be of the declared type; a boxed int
                // passed with type long throws InvalidCastException.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        editor.PutBoolean(key, (bool)value);
                        break;

                    case TypeCode.Int32:
                        editor.PutInt(key, (int)value);
                        break;

                    case TypeCode.Int64:
                        editor.PutLong(key, (long)value);
                        break;

                    case TypeCode.Single:
                        editor.PutFloat(key, (float)value);
                        break;

                    case TypeCode.String:
                        editor.PutString(key, (string)value);
                        break;

                    default:
                        editor.PutString(key, Serialize(type, value));
                        break;
                }
            });
        }

        protected override void NativeRemove(string[] keys)
        {
            // All keys go in one commit, and keys that are absent are ignored.
            UoW((prefs, editor) =>
            {
                foreach (var key in keys)
                    editor.Remove(key);
            });
        }

        protected override IDictionary<string, string> NativeValues()
        {
            using (var prefs = GetPreferences())
            {
                var kvps = prefs.All;
                // Every value is turned into text with ToString, so the returned dictionary no
                // longer carries the stored types.
                return kvps.ToDictionary(x => x.Key, x => x.Value.ToString());
            }
        }

        #endregion
    }
}
