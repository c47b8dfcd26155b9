/*
 * Sets up the IoC container for the core app and picks its first screen. Initialize registers the
 * services, settings, web client, session handler and menu view model, then names the custom start
 * class. That start class builds the shop URL from the settings and navigates to the web wrapper
 * view model with it.
 */
using Telralia.Core.Settings;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;

namespace Telralia.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Every creatable type whose name ends in Service is registered against its
            // interfaces, and each is built once, on first resolve.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.IoCProvider.RegisterType<IAppSettings, AppSettings>();
            Mvx.IoCProvider.Resolve<IAppSettings>();
            // This is a plain type registration, so each resolve builds a new web client with its
            // own Settings.
            Mvx.IoCProvider.RegisterType<WebClient.IWebClient, WebClient.WebClient>();
            Mvx.IoCProvider.RegisterSingleton<ISessionHandler>(() => new SessionHandler());

            // The menu view model is shared: every resolve gets the one instance, built on first use.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ViewModels.IBurgerMenuViewModel, ViewModels.BurgerMenuViewModel>();
            // The top-level start also registers for push and installs the push handler.
            RegisterCustomAppStart<Telralia.Core.AlvitraAppStart>();
        }

        public class AlvitraAppStart : MvxAppStart
        {
            private readonly IAppSettings _settings;
            public AlvitraAppStart(IMvxApplication application, IMvxNavigationService navigationService, IAppSettings settings)
                : base(application, navigationService)
            {
                _settings = settings;
            }

            protected override System.Threading.Tasks.Task NavigateToFirstViewModel(object hint = null)
            {
                IAppSettings settings = Mvx.IoCProvider.Resolve<IAppSettings>();
                // BaseUrl is used as a format string, and ShopId fills its first placeholder.
                var bundle = ViewModels.WebWrapperViewModel.BuildBundle(string.Format(settings.BaseUrl, settings.ShopId));
                Mvx.IoCProvider.ConstructAndRegisterSingleton<ViewModels.IBurgerMenuViewModel, ViewModels.BurgerMenuViewModel>();
                return NavigationService.Navigate<ViewModels.WebWrapperViewModel, IMvxBundle>(bundle);
            }
        }
    }
}
