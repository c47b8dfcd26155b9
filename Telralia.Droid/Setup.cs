using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using Telralia.Core.Services;
using Telralia.Droid.Custom;
using Telralia.Droid.Services;
using Telralia.Droid.Settings;

namespace Telralia.Droid
{
	/// <summary>
	/// The bootstrap actions in Bootstrap/ load the plugins; the settings plugin and the Android
	/// services are registered first, because the app's services and view models resolve them.
	/// </summary>
	public class Setup : MvxAndroidSetup
	{
		public Setup(Context applicationContext)
			: base(applicationContext)
		{
		}

		protected override IMvxApplication CreateApp()
		{
			return new Core.App();
		}

		protected override MvxAndroidViewPresenter CreateViewPresenter()
		{
			return new CustomViewPresenter();
		}

		protected override void InitializeFirstChance()
		{
			new SettingsPlugin().Load();

			Mvx.RegisterSingleton<IBurgerMenuService>(new BurgerMenuService());
			Mvx.RegisterSingleton<IWebviewService>(new WebviewService());
			Mvx.RegisterSingleton<IQRScannerService>(new QRScannerService());
			Mvx.RegisterSingleton<IPushNoticationHandler>(new PushNoticationHandler());
		}
	}
}
