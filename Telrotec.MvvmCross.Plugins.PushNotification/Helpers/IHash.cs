/*
 * Contract for the string hashing helper that RestService uses to sign requests.
 */
namespace Telrotec.MvvmCross.Plugins.PushNotification.Helpers
{
	public interface IHash
	{
		string Sha1String (string originalString);
	}
}
