/*
 * Registers the analytics REST service with the MvvmCross container, then has the plugin manager
 * load this plugin's platform-specific adaptation.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.Analytics.Services;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
		{
            // RegisterType builds a new RestService on each resolve of IRestService, rather than
            // sharing one instance.
            Mvx.RegisterType<IRestService, RestService>();
            var manager = Mvx.Resolve<IMvxPluginManager>();
            manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
