/*
 * Declares a modal web wrapper view model that passes every dependency to WebWrapperViewModel
 * unchanged.
 */
using Telralia.Core.Services;
using Telralia.Core.Settings;
using Telralia.Core.Utils;
using Newtonsoft.Json;
using Telrotec.Settings.Core;
using MvvmCross.Plugins.Messenger;

namespace Telralia.Core.ViewModels
{    
    /// <summary>
    /// It adds no members, so it behaves exactly like the base; only its type differs.
    /// </summary>
    public class WebWrapperModalViewModel : WebWrapperViewModel
    {
        public WebWrapperModalViewModel(IQRScannerService scannerService, IAppSettings appSettings, ISettings settings, IBurgerMenuService burgerMenuService, IWebviewService webviewService, IMvxMessenger messenger, ISessionHandler sessionHandler, MvvmCross.Core.Navigation.IMvxNavigationService navigationService)
            : base(scannerService, appSettings, settings, burgerMenuService, webviewService, messenger, sessionHandler, navigationService)
        {
        }
    }
}
