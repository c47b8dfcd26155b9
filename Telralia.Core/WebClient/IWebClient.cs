/*
 * Declares an asynchronous client that sends a request to a URL, with an optional body object, and
 * wraps the reply in a typed result. One general method takes the HTTP method name.
 */
using System.Threading.Tasks;

namespace Telralia.Core.WebClient
{
    public interface IWebClient
    {
        WebClientSettings Settings { get; set; }

        Task<WebClientResult<T>> MakePostRequestForObjectAsync<T>(string url, object obj);

        Task<WebClientResult<T>> MakeGetRequestForObjectAsync<T>(string url);

        Task<WebClientResult<T>> MakePutRequestForObjectAsync<T>(string url, object obj);

        Task<WebClientResult<T>> MakeDeleteRequestForObjectAsync<T>(string url);

        Task<WebClientResult<T>> MakeRequestForObjectAsync<T>(string url, string method, object obj);
    }
}
