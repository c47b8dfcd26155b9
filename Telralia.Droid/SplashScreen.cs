using Android.App;
using MvvmCross.Droid.Views;

namespace Telralia.Droid
{
	/// <summary>
	/// The launcher: runs the setup once and starts the app, which then shows the first page.
	/// </summary>
	[Activity(Label = "Telralia", MainLauncher = true, NoHistory = true)]
	public class SplashScreen : MvxSplashScreenActivity
	{
	}
}
