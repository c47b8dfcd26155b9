using System.Net.Http;
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.Analytics.Services
{
    /// <summary>
    /// HTTP helper contract; the generic T is the expected reply type.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Form-data overload; url is used without BaseUrl.
        /// </summary>
        Task<T> MakePostRequestForObject<T>(string url, FormUrlEncodedContent encodedString);

        Task<T> MakePostRequestForObject<T>(string url, object obj);

        Task<T> MakeGetRequestForObject<T>(string url);

        Task<T> MakePutRequestForObject<T>(string url, object obj);

        Task<T> MakeDeleteRequestForObject<T>(string url);

        /// <summary>
        /// Shared entry point for the verb-specific methods; the method is given as text.
        /// </summary>
        Task<T> MakeRequestForObject<T>(string url, string method, object obj);

        string BaseUrl { get; set; } 
    }
}
