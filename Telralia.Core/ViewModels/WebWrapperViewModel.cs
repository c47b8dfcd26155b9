/*
 * Builds the navigation bundle for a shop page and reads the page back from it when the view model
 * starts. BuildBundle stores each argument as a string under its own key, and InitFromBundle reads
 * back only the url and title entries.
 */
using Telralia.Core.Services;
using Telralia.Core.Settings;
using Telralia.Core.Utils;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Telrotec.Settings.Core;

namespace Telralia.Core.ViewModels
{
    /// <summary>
    /// A shop page shown in a web view. Everything it shows comes from the bundle that BuildBundle
    /// made for it.
    /// </summary>
    public class WebWrapperViewModel : MvxViewModel
    {
        public WebWrapperViewModel(IQRScannerService scannerService, IAppSettings appSettings, ISettings settings, IBurgerMenuService burgerMenuService, IWebviewService webviewService, IMvxMessenger messenger, ISessionHandler sessionHandler, MvvmCross.Core.Navigation.IMvxNavigationService navigationService)
        {
        }

        /// <summary>
        /// Booleans and the button type are written with ToString, so true becomes "True" and
        /// ButtonType.None becomes "None"; null string arguments are stored as null values.
        /// </summary>
        public static IMvxBundle BuildBundle(string url, string title = null, string refresh = null, bool refreshOnAppear = false, bool noBounce = false, ButtonType buttonType = ButtonType.None, string rightButtonURL = null, string rightButtonScript = null, string backgroundColor = null)
        {
            var bundle = new MvxBundle();
            // Add throws on a duplicate key, so each key is written exactly once per new bundle.
            bundle.Data.Add("url", url);
            bundle.Data.Add("title", title);
            bundle.Data.Add("refresh", refresh);
            bundle.Data.Add("refreshOnAppear", refreshOnAppear.ToString());
            bundle.Data.Add("noBounce", noBounce.ToString());
            bundle.Data.Add("buttonType", buttonType.ToString());
            bundle.Data.Add("rightButtonURL", rightButtonURL);
            bundle.Data.Add("rightButtonScript", rightButtonScript);
            bundle.Data.Add("backgroundColor", backgroundColor);
            return bundle;
        }

        public string Url { get; private set; }

        public string Title { get; private set; }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            string value;
            // A missing key leaves the property null instead of throwing, and the key names must
            // match the ones BuildBundle writes.
            Url = parameters.Data.TryGetValue("url", out value) ? value : null;
            Title = parameters.Data.TryGetValue("title", out value) ? value : null;
        }
    }
}
