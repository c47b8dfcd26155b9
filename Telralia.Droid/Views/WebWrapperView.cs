using Android.App;
using Android.OS;
using Android.Webkit;
using MvvmCross.Droid.Views;
using Telralia.Core.ViewModels;

namespace Telralia.Droid.Views
{
	/// <summary>
	/// Shows a WebWrapperViewModel's page in a web view built in code.
	/// </summary>
	[Activity]
	public class WebWrapperView : MvxActivity
	{
		public WebView WebView { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			WebView = new WebView(this);
			SetContentView(WebView);
			WebView.LoadUrl(((WebWrapperViewModel)ViewModel).Url);
		}
	}
}
