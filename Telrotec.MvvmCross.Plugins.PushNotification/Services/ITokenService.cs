/*
 * Contract for sending a device push token and setting the request secret.
 */
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Services
{
	public interface ITokenService
	{
		Task<PushTokenResponse> PostToken (string pushToken, string bundleIdentifier, string type);

		void AddSecret (string secret);
	}
}
