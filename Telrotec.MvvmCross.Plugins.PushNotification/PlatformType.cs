/*
 * Target platforms for push registration; zero, the enum default, means Unknown.
 */
namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public enum PlatformType
	{
		Unknown = 0,
		IOSProd = 1,
		IOSDev = 2,
		Android = 3
	}
}
