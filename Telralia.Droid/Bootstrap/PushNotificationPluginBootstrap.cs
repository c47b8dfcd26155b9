/*
 * Loads the push notification plugin during bootstrap, pairing its cross-platform PluginLoader
 * with the Android Plugin implementation.
 */
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid;

namespace Telralia.Droid.Bootstrap
{
	public class PushNotificationPluginBootstrap : MvxLoaderPluginBootstrapAction<Telrotec.MvvmCross.Plugins.PushNotification.PluginLoader, Plugin>
	{
	}
}
