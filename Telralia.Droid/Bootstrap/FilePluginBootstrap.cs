/*
 * Loads the MvvmCross File plugin through its PluginLoader during bootstrap.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.File;

namespace Telralia.Droid.Bootstrap
{
	public class FilePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
