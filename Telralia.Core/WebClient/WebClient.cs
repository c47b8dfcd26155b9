/*
 * Sends JSON requests over one shared HttpClient built on the native message handler and reads
 * every reply as a WebClientResult. The four verb helpers all funnel into
 * MakeRequestForObjectAsync, which needs Settings to be set beforehand. That method syncs the
 * timeout, serializes the body, puts the auth token in the default headers, joins BaseUrl to the
 * relative url and deserializes the reply. After the Settings check, failures come back as a
 * result with Status false rather than as exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;

namespace Telralia.Core.WebClient
{
    public class WebClient : IWebClient
    {
        protected readonly HttpClient _httpClient;
        public WebClientSettings Settings { get; set; } = null;
        public WebClient()
        {
            _httpClient = new HttpClient(new NativeMessageHandler());
            if (Settings != null)
            {
                Settings.TimeOut = _httpClient.Timeout;
            }
        }

        public StringContent AddAuthHeader(StringContent content)
        {
            // This needs Settings; it is only called from MakeRequestForObjectAsync after that
            // check.
            var token = Settings.AuthToken;
           
            if (!string.IsNullOrEmpty(token))
            {
                // The headers live on the shared client, so they apply to every later request
                // until replaced. An empty token leaves whatever headers were set before.
                _httpClient.DefaultRequestHeaders.Clear();
                _httpClient.DefaultRequestHeaders.Add("x-authtoken", token);
            }
			return content;
        }

        public Task<WebClientResult<T>> MakePostRequestForObjectAsync<T>(string url, object obj)
        {
            return MakeRequestForObjectAsync<T>(url, "POST", obj);
        }

        public Task<WebClientResult<T>> MakeGetRequestForObjectAsync<T>(string url)
        {
            return MakeRequestForObjectAsync<T>(url, "GET", null);
        }

        public Task<WebClientResult<T>> MakePutRequestForObjectAsync<T>(string url, object obj)
        {
            return MakeRequestForObjectAsync<T>(url, "PUT", obj);
        }

        public Task<WebClientResult<T>> MakeDeleteRequestForObjectAsync<T>(string url)
        {
            return MakeRequestForObjectAsync<T>(url, "DELETE", null);
        }

        public async Task<WebClientResult<T>> MakeRequestForObjectAsync<T>(string url, string method, object obj)
        {
            Log($"****** Started {method} request for {url} ******");
            // This throw sits outside the try, so callers get the exception rather than a failed
            // result.
            if (Settings == null)
            {
                throw new InvalidOperationException("Settings object is not set on TelrotecWebClient");
            }

            // HttpClient refuses a new timeout once it has sent a request, so only a change is set.
            if (_httpClient.Timeout != Settings.TimeOut)
                _httpClient.Timeout = Settings.TimeOut;

            WebClientResult<T> result = null;
            try
            {
                var jsonString = "";
                if (obj != null)
                {
                    jsonString = JsonConvert.SerializeObject(obj);
                    Log("JsonString",jsonString);
                }

                // GET and DELETE send no body, so for them this content is built but not used.
                var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

				content = AddAuthHeader(content);

                // This is plain concatenation: a base of path/ plus AddDeviceToken.php?x=1 gives
                // path/AddDeviceToken.php?x=1, so the base needs its own trailing slash.
                var fullUrl = $"{Settings.BaseUrl}{url}";
                Log("Full Url", fullUrl);

                HttpResponseMessage response = null;

                // Any verb other than PUT, DELETE or POST, matched without regard to case, falls
                // back to GET.
                switch (method.ToUpper())
                {
                    case "PUT":
                        response = await _httpClient.PutAsync(fullUrl, content);
                        break;
                    case "DELETE":
                        response = await _httpClient.DeleteAsync(fullUrl);
                        break;
                    case "POST":
                        response = await _httpClient.PostAsync(fullUrl, content);
                        break;
                    default:
                        response = await _httpClient.GetAsync(fullUrl);
                        break;
                }
                
                // The body is read whatever the HTTP status. If it is not JSON for a
                // WebClientResult, the parser's exception becomes a failed result in the catch.
                var jsonResponse = await response.Content.ReadAsStringAsync();
                Log("Json Response", jsonResponse);
                if (!string.IsNullOrEmpty(jsonResponse))
                {
                    // The result type has private setters and no parameterless constructor, so
                    // Json.NET fills it through its constructor by matching parameter names.
                    result = JsonConvert.DeserializeObject<WebClientResult<T>>(jsonResponse);
                }
                else
                {
                    result = new WebClientResult<T>(status: false, error: "StringReponse returned null", errorCode: 0);
                }

            }
            catch (Exception exception)
            {
                // Network errors, timeouts and parse errors all end up here with ErrorCode 0.
                result = new WebClientResult<T>(status: false, error: exception.Message);
            }

            Log($"****** Finished {method} request for {url} ******");

            return result;
        }

        private void Log (string what, string value)
        {
            if (!Settings.Verbose)
                return;
        }

        void Log (string value)
        {
            // Also called before the Settings check, so a missing Settings logs nothing here.
            if (Settings == null || !Settings.Verbose)
                return;
        }
    }
}
