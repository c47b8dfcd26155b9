/*
 * Contract for JSON requests whose replies are deserialized into T; in RestService, setting Secret
 * adds a Validation header to requests that have a body.
 */
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Services
{
	public interface IRestService
	{
		Task<T> MakePostRequestForObject<T> (string url, object obj);

		Task<T> MakePutRequestForObject<T> (string url, object obj);

		Task<T> MakeDeleteRequestForObject<T> (string url);

		Task<T> MakeGetRequestForObject<T> (string url);

		Task<T> MakeRequestForObject<T> (string url, string method, object obj);

		string Secret { get; set; }
	}
}
