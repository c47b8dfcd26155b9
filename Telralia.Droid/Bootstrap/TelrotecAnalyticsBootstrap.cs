/*
 * Loads the analytics plugin, then registers an Android assembly lookup built from this
 * bootstrap's assembly.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.Analytics;

namespace Telralia.Droid.Bootstrap
{
	public class TelrotecAnalyticsBootstrap :
		  MvxPluginBootstrapAction<Telrotec.MvvmCross.Plugins.Analytics.PluginLoader>
	{
		protected override void Load(IMvxPluginManager manager)
		{
			base.Load(manager);

			// GetType() gives the runtime type, so a subclass supplies its own assembly.
			Mvx.RegisterType<IAssemblyLookup>(() => new Telrotec.MvvmCross.Plugins.Analytics.Droid.AssemblyLookup(this.GetType().Assembly));
		}
	}
}
