/*
 * Registers the plugin's services as container singletons, then loads the platform-specific part
 * of the plugin. RestService must be registered before TokenService, because the TokenService
 * constructor resolves IRestService and would fail without it.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.PushNotification.Services;

namespace Telrotec.MvvmCross.Plugins.PushNotification
{
	public class PluginLoader
		: IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		public PluginLoader()
		{
		}

		public void EnsureLoaded()
		{
			// singletons
			Mvx.RegisterSingleton<IRestService>(Mvx.IocConstruct<RestService>());
			Mvx.RegisterSingleton<ITokenService>(Mvx.IocConstruct<TokenService>());
			Mvx.RegisterSingleton<ISessionManager>(Mvx.IocConstruct<SessionManager>());

			var manager = Mvx.Resolve<IMvxPluginManager>();
			manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
		}
	}
}
