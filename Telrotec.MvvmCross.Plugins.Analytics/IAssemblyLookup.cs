/*
 * Declares a single lookup that reports a build date.
 */
using System;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
	public interface IAssemblyLookup
	{
		/// <summary>
		/// Returns a non-nullable DateTime, unlike the nullable IAnalytics.GetBuildDate.
		/// </summary>
		DateTime GetBuildDate();
	}
}
