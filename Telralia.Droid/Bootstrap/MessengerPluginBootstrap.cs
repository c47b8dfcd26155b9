/*
 * Loads the MvvmCross Messenger plugin through its PluginLoader during bootstrap.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;

namespace Telralia.Droid.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
