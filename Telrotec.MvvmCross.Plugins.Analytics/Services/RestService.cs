/*
 * Sends HTTP requests through one HttpClient per instance, which accepts gzip and deflate replies,
 * and turns each reply body into T through ParseBody. The four verb methods all go through
 * MakeRequestForObject, which serializes obj to JSON and puts BaseUrl in front of the url. The
 * form-data overload posts straight to the url it is given. Status codes are never checked, so an
 * error reply's body is parsed like any other.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Telrotec.MvvmCross.Plugins.Analytics.Services
{
    public class RestService : IRestService
    {
        /// <summary>
        /// Created once in the constructor and reused for every call, so all requests share one
        /// connection handler. Subclasses can replace it.
        /// </summary>
        protected HttpClient _httpClient;

        public RestService()
        {
            // Starting empty means fullUrl equals url until a caller sets BaseUrl.
            BaseUrl = string.Empty;
            _httpClient = new HttpClient(new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            });
        }

        public string BaseUrl { get; set; }

        /// <summary>
        /// Posts form data to the url as given, without BaseUrl; the body is returned parsed (see
        /// ParseBody).
        /// </summary>
        public async Task<T> MakePostRequestForObject<T>(string url, FormUrlEncodedContent encodedString)
        {
        	T result = default(T);
        	
			try
			{
				// ConfigureAwait(false) lets the rest of the method resume off the caller's
				// synchronization context. The verb methods below do not do this.
				var response = await _httpClient.PostAsync (url, encodedString).ConfigureAwait (false);

				var responseBody = await response.Content.ReadAsStringAsync ().ConfigureAwait (false);
				result = ParseBody<T>(responseBody);
			}catch(Exception exception){
				
				throw exception;
			}

			return result;
        }

        public async Task<T> MakePostRequestForObject<T>(string url, object obj)
        {
            return await MakeRequestForObject<T>(url, "POST", obj);
        }

        public async Task<T> MakeGetRequestForObject<T>(string url)
        {
            return await MakeRequestForObject<T>(url, "GET", null);
        }

        public async Task<T> MakePutRequestForObject<T>(string url, object obj)
        {
            return await MakeRequestForObject<T>(url, "PUT", obj);
        }

        public async Task<T> MakeDeleteRequestForObject<T>(string url)
        {
            return await MakeRequestForObject<T>(url, "DELETE", null);
        }

        public async Task<T> MakeRequestForObject<T>(string url, string method, object obj)
        {
            var result = default(T);
            try
            {
                var json = string.Empty;

                // A null obj sends an empty body, which is how GET and DELETE call in.
                if (obj != null) json = JsonConvert.SerializeObject(obj);

                // StringContent built without a media type is sent as text/plain in UTF-8, not as
                // application/json.
                var content = new StringContent(json);
                // The two parts are joined as plain text with no separator added, so BaseUrl
                // "base/" and url "items" give "base/items".
                var fullUrl = string.Format("{0}{1}", BaseUrl, url);
                HttpResponseMessage response = null;

                // Matching ignores case, so "post" is treated as POST. Any unlisted verb, such as
                // "PATCH", falls through to GET. A null method throws here, and that exception
                // passes out through the catch.
                switch (method.ToUpper())
                {
                    case "POST":
                        response = await _httpClient.PostAsync(fullUrl, content);
                        break;
                    case "PUT":
                        response = await _httpClient.PutAsync(fullUrl, content);
                        break;
                    case "DELETE":
                        // The content built above is not sent for DELETE or GET.
                        response = await _httpClient.DeleteAsync(fullUrl);
                        break;
                    case "GET":
                    default:
                        response = await _httpClient.GetAsync(fullUrl);
                        break;
                }

                // The body is read whether or not the status code shows success.
                var responseBody = await response.Content.ReadAsStringAsync();
                result = ParseBody<T>(responseBody);
            }
            catch (Exception exception)
            {
                throw exception;
            }

            return result;
        }

        /// <summary>
        /// A string T gets the body as is; any other T the body read as JSON, or default(T) when
        /// the body is empty or not JSON of that type.
        /// </summary>
        private static T ParseBody<T>(string responseBody)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)responseBody;

            try
            {
                return string.IsNullOrEmpty(responseBody) ? default(T) : JsonConvert.DeserializeObject<T>(responseBody);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
