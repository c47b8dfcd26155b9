using Android.App;
using Android.Webkit;
using Telralia.Core.Services;

namespace Telralia.Droid.Services
{
	public class WebviewService : IWebviewService
	{
		/// <summary>
		/// The web view cache is the app's, so clearing it through any web view clears it for all.
		/// </summary>
		public void ClearCache()
		{
			new WebView(Application.Context).ClearCache(true);
		}
	}
}
