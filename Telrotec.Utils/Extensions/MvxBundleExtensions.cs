/*
 * Extends MvvmCross bundles with fluent setters that store a NavigationMode entry and return the
 * bundle, and a reader that converts a stored string to a requested type.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace Telrotec.Utils.Extensions
{
	public static class MvxBundleExtensions
	{
		public static IMvxBundle SetClearStack(this IMvxBundle bundle)
		{
			bundle.Data.Add(new System.Collections.Generic.KeyValuePair<string, string>("NavigationMode", "ClearStack"));
			return bundle;
		}

		public static IMvxBundle SetNoHistory(this IMvxBundle bundle)
		{
			bundle.Data.Add(new System.Collections.Generic.KeyValuePair<string, string>("NavigationMode", "NoHistory"));
			return bundle;
		}

		public static bool TryGetData<T>(this IMvxBundle parameters, string key, out T result)
		{
			result = default(T);
			try
			{
				string valueString;
				if (parameters.Data.TryGetValue(key, out valueString))
				{
					result = (T)Convert.ChangeType(valueString, typeof(T));
					// Success needs a non-default result: "0" read as int returns false, as do a
					// missing key and a failed conversion.
					if (!object.Equals(result, default(T)))
						return true;
				}
			}
			catch
			{
				return false;
			}

			return false;
		}
	}
}
