/*
 * Posts a device push token to the backend by filling a PushTokenRequest and sending it through
 * the shared IRestService, whose Secret is set by AddSecret for request signing.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Services
{
	public class TokenService: ITokenService
	{
		readonly string PostUrl = "ApplicationTokenAdd.php";

		// MARK: Properties
		private readonly IRestService _restService;

		public TokenService()
		{
			// Resolved in the constructor, so IRestService must already be registered.
			this._restService = Mvx.Resolve<IRestService>();
		}

		public void AddSecret(string secret)
		{
			this._restService.Secret = secret;
		}

		public async Task<PushTokenResponse> PostToken (string pushToken, string bundleIdentifier, string type)
		{
			try {
				var request = new PushTokenRequest ();
				request.Token = pushToken;
				request.Bundle = bundleIdentifier;
				request.Type = type;

				return await _restService.MakePostRequestForObject <PushTokenResponse> (PostUrl, request);

			} catch (Exception) {
				throw;
			}
		}
	}
}
