/*
 * Sends the push device token, which the registration handler stores in settings, to the shop's
 * AddDeviceToken endpoint along with a member id. Each call runs through one lazily created async
 * command. A send is skipped when no token is stored or when an earlier send is still in progress.
 */
using System;
using System.Threading.Tasks;
using Telrotec.Settings.Core;
using Telralia.Core.WebClient;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;

namespace Telralia.Core.Services
{
    public interface IDeviceTokenService
    {
        void SendToken(string userId);
    }

    public class DeviceTokenService
        : IDeviceTokenService
    {
        private bool _sendingToken;
        private MvxAsyncCommand<string> _sendDeviceTokenCommand;

        public DeviceTokenService()
        { }

        public void SendToken(string userId)
        {
            SendDeviceTokenCommand.Execute(userId);
        }

        public ICommand SendDeviceTokenCommand
        {
            get
            {
                // The command is built on first access and reused, so every SendToken call goes
                // through the same instance.
                _sendDeviceTokenCommand = _sendDeviceTokenCommand ??
                    new MvxAsyncCommand<string>(DoSendDeviceTokenCommandAsync);

                return _sendDeviceTokenCommand;
            }
        }

        private async Task DoSendDeviceTokenCommandAsync(string userId)
        {
            // This ignores a call made while an earlier request is still awaiting; the flag is
            // raised only after a token is found.
            if (_sendingToken) return;

            var settings = Mvx.Resolve<ISettings>();
            var token = settings.Get<string>("DeviceToken", null);
            if (string.IsNullOrEmpty(token)) return;
            _sendingToken = true;

            try
            {
                var webClient = Mvx.Resolve<IWebClient>();
                webClient.Settings = new WebClientSettings("https://shop.example/Application/Member/Actions/AddDeviceToken.php?");
                var result = await webClient.MakeGetRequestForObjectAsync<bool>(string.Format("DeviceToken={0}&MemberID={1}", token, userId));
                // The token is removed only once the shop took it; otherwise it stays for a later
                // send.
                if (result.Status)
                    settings.Remove("DeviceToken");
            }
            finally
            {
                // Reset even when the request throws, so later sends are not blocked.
                _sendingToken = false;
            }
        }
    }
}
