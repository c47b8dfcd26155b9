using System;

namespace Telrotec.MvvmCross.Plugins.Analytics.Settings
{
	/// <summary>
	/// Specifies that the property should be ignored.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class IgnoreAttribute : Attribute
	{
	}
}
