using System.Net.Http;
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.Analytics.Services
{
    /// <summary>
    /// Interface to the rest service used to interact with Rest API endpoints.
    /// HTTP helper contract; the generic T is the expected reply type.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Makes a Post Request for a strongly typed object.
        /// Form-data overload; url is used without BaseUrl.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="encodedString"></param>
        /// <returns></returns>
        Task<T> MakePostRequestForObject<T>(string url, FormUrlEncodedContent encodedString);

        Task<T> MakePostRequestForObject<T>(string url, object obj);

        /// <summary>
        /// Makes a get request for strongly typed object
        /// </summary>
        /// <typeparam name="T">Object expected to be returned</typeparam>
        /// <param name="url">the API endpoint where the object will be read from</param>
        /// <returns>Task object is returned that completesn when the API call completes</returns>
        Task<T> MakeGetRequestForObject<T>(string url);

        /// <summary>
        /// Makes a Put Request for a strongly typed object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        Task<T> MakePutRequestForObject<T>(string url, object obj);

        /// <summary>
        /// Makes a delete request for strongly typed object
        /// </summary>
        /// <typeparam name="T">Object expected to be returned</typeparam>
        /// <param name="url">the API endpoint where the object will be deleted from</param>
        /// <returns>Task object is returned that completesn when the API call completes</returns>
        Task<T> MakeDeleteRequestForObject<T>(string url);

        /// <summary>
        /// Makes a request for strongly typed object
        /// Shared entry point for the verb-specific methods; the method is given as text.
        /// </summary>
        /// <typeparam name="T">Object expected to be returned</typeparam>
        /// <param name="url">the API endpoint where the object will be read from</param>
        /// <param name="method">the HTTP method of the request</param>
        /// <param name="obj">the object sent with the request</param>
        /// <returns>Task object is returned that completesn when the API call completes</returns>
        Task<T> MakeRequestForObject<T>(string url, string method, object obj);

        /// <summary>
        /// Gets/Sets the base API URL used to make API calles with.
        /// </summary>
        string BaseUrl { get; set; } 
    }
}
