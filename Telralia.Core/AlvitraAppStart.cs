/*
 * Starts the app by building the shop address and turning on push notifications. The handler that
 * stores device identifiers is assigned before remote notifications are requested with the
 * configured keys. The notification handler is then set up, and finally the web wrapper view opens
 * on that address.
 */
using System;
using MvvmCross.Platform;
using Telralia.Core.Settings;
using MvvmCross.Core.ViewModels;
using Telralia.Core.ViewModels;
using Telrotec.MvvmCross.Plugins.PushNotification;
using Telrotec.Utils.Extensions;
using Telralia.Core.Utils;
using Alnotor.Core;
using Telralia.Core.Services;

namespace Telralia.Core
{
    public class AlvitraAppStart
        : MvxNavigatingObject, IMvxAppStart
    {
        private readonly IAppSettings _settings;

        public AlvitraAppStart(IAppSettings settings)
        {
            _settings = settings;
        }

        public void Start(object hint = null)
        {
            var settings = Mvx.Resolve<IAppSettings>();
            // BaseUrl is a format string whose {0} receives ShopId; a template ending in
            // "shop/{0}" with id 7 yields "shop/7".
            var url = String.Format(settings.BaseUrl, settings.ShopId);
            var bundle = WebWrapperViewModel.BuildBundle(url);

            var pushNotification = Mvx.Resolve<IPushNotification>();
            pushNotification.PushNotificationDidRegisterDeviceGuidHandler = new PushNotificationDidRegisterDeviceGuidHandler();
            pushNotification.RegisterForRemoteNotifications<AlvitraAppStart>(_settings.SecretToken, _settings.AndroidSenderID,
                _settings.ApplicationId,_settings.ApiKey,_settings.DatabaseUrl,_settings.StorageBucket);

            var pushNotificationHandler = Mvx.Resolve<IPushNoticationHandler>();
            pushNotificationHandler.Setup();

            // The first bundle carries the URL to the view model, while the second, marked by
            // SetClearStack, travels as the presentation bundle.
            ShowViewModel<WebWrapperViewModel>(bundle, new MvxBundle().SetClearStack());
        }
    }
}
