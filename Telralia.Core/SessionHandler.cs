/*
 * Holds the landscape URL and sends the stored device token to the member service. SendDeviceToken
 * starts an async command without waiting for it. The command reads the token from settings,
 * points the web client at a fixed base address and sends a GET with the token and user id. It
 * deletes the token only when the reply reports success.
 */
using System;
using System.Net;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Telrotec.Settings.Core;
using Telralia.Core.Utils;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Telralia.Core
{
    public class SessionHandler : ISessionHandler
    {
        private readonly ISettings _settings;
        private readonly WebClient.IWebClient _webClient;

        /// <summary>
        /// Dependencies are resolved here, so ISettings and IWebClient must be registered before
        /// this handler is first resolved.
        /// </summary>
        public SessionHandler()
        {
            this._settings = MvvmCross.Platform.Mvx.IoCProvider.Resolve<ISettings>();
            this._webClient = MvvmCross.Platform.Mvx.IoCProvider.Resolve<WebClient.IWebClient>();
        }

        private string _landscapeURL;
        public string LandscapeURL
        {
            get{
                return _landscapeURL;
            }
            set{
                _landscapeURL = value;
            }
        }

        // Device Token handling
        public void SendDeviceToken (string userId){
            SendDeviceTokenCommand.Execute(userId);
        }

        private bool _sendingToken;

        public bool SendingDeviceToken
        {
            get{
                return _sendingToken;
            }
        }

        private MvxAsyncCommand<string> _sendDeviceTokenCommand;
        private ICommand SendDeviceTokenCommand
        {
            get
            {
                _sendDeviceTokenCommand = _sendDeviceTokenCommand ?? new MvxAsyncCommand<string>(DoSendDeviceTokenCommandAsync);
                return _sendDeviceTokenCommand; 
            }
        }

        private async Task DoSendDeviceTokenCommandAsync (string userId){
            // While a send is in progress, later calls return at once; they are not queued.
            if(_sendingToken){
                return;
            }
            string token = _settings.Get<string>("DeviceToken", null);
            if (string.IsNullOrEmpty(token)){
                return;
            }
            _sendingToken = true;

            try
            {
                // The settings are replaced on every send, which also resets the timeout to the
                // 15-second default.
                _webClient.Settings = new WebClient.WebClientSettings("https://alnotor.dk/Application/Member/Actions/");
                var result = await _webClient.MakeGetRequestForObjectAsync<bool>("AddDeviceToken.php?DeviceToken="+token+"&MemberID="+userId);
            
                // Kept when the shop did not take it, so a later send tries again.
                if (result.Status)
                    _settings.Remove("DeviceToken");
            }
            catch (Exception)
            {
            }
            finally
            {
                // Resetting the flag in finally keeps a thrown request from blocking later sends.
                _sendingToken = false;
            }
        }
    }
}
