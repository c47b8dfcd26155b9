/*
 * Loads the MvvmCross download cache plugin through its PluginLoader during bootstrap.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.DownloadCache;

namespace Telralia.Droid.Bootstrap
{
	public class DownloadCachePluginBootstrap : MvxPluginBootstrapAction<global::MvvmCross.Plugins.DownloadCache.PluginLoader>
	{
	}
}
