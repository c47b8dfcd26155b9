/*
 * Sends JSON requests to one fixed base address and deserializes each reply into the caller's
 * type. Every verb helper goes through MakeRequestForObject, which serializes the body, has
 * AddVerificationHeader sign it when Secret is set, picks the HTTP call by method name and parses
 * the reply.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using ModernHttpClient;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Telrotec.MvvmCross.Plugins.PushNotification.Helpers;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Services
{
	public class RestService: IRestService
	{
		/// <summary>
		/// Each request URL is this prefix followed directly by the relative path, with no
		/// separator added.
		/// </summary>
		readonly string BaseUrl = "https://beta.pushbackend.example/api/";

		protected HttpClient _httpClient;

		public RestService ()
		{
			_httpClient = new HttpClient (new NativeMessageHandler ());
		}

		public string Secret { get; set; }

		/// <summary>
		/// Signs the body: public property values, sorted by name, are joined as name=value pairs,
		/// the secret is appended last, and the IHash result goes in the Validation header. A
		/// PushTokenRequest with Bundle b, Token t, Type x and secret s gives
		/// Bundle=b&amp;Token=t&amp;Type=x&amp;secret=s.
		/// </summary>
		public StringContent AddVerificationHeader(StringContent content, object obj) {
			if (!String.IsNullOrEmpty (Secret) && obj != null) {
				var objProperties = obj.GetType ().GetProperties ();
				var objSortedProperties = objProperties.OrderBy (o => o.Name).ToList ();

				string parameters = string.Empty;
				foreach (var p in objSortedProperties) {
					var getMethod = p.GetGetMethod (false);
					// Array properties list every public property value of every element,
					// comma-joined, as in Items=a1,b1,a2,b2.
					if (getMethod.ReturnType.IsArray) {
						var arr = getMethod.Invoke (obj, new object[] {});
						var arrayStringItems = new List<string> ();
						foreach (var a in (Array)arr) {
							foreach (var ap in a.GetType().GetProperties()) {
								var apGetMethod = ap.GetGetMethod (false);
								arrayStringItems.Add (apGetMethod.Invoke (a, new object[] {}).ToString ());
							}
						}
						if (parameters.Length > 0) {
							parameters += "&";
						}
						parameters += String.Format ("{0}={1}", p.Name, String.Join(",", arrayStringItems));
					} else {
						if (parameters.Length > 0) {
							parameters += "&";
						}
						parameters += String.Format ("{0}={1}", p.Name, p.GetValue (obj, new object[] {}));
					}
				}
				if (parameters.Length > 0) {
					parameters += "&";
				}
				parameters += String.Format ("secret={0}", this.Secret);


				var hash = Mvx.Resolve<IHash> ();
				var validationString = hash.Sha1String (parameters);
				content.Headers.Add ("Validation", validationString);
			}

			return content;
		}

		public async Task<T> MakePostRequestForObject<T>(string url, object obj)
		{
			return await this.MakeRequestForObject<T>(url, "POST", obj);
		}

		public async Task<T> MakeGetRequestForObject<T>(string url)
		{
			return await this.MakeRequestForObject<T>(url, "GET", null);
		}

		public async Task<T> MakePutRequestForObject<T>(string url, object obj)
		{
			return await this.MakeRequestForObject<T>(url, "PUT", obj);
		}

		public async Task<T> MakeDeleteRequestForObject<T>(string url)
		{
			return await this.MakeRequestForObject<T>(url, "DELETE", null);
		}

		public async Task<T> MakeRequestForObject<T> (string url, string method, object obj)
		{
			// Stays default(T) if serialization, the request or parsing throws, because the catch
			// below discards every exception.
			var result = default(T);

			try {
				var requestBody = string.Empty;
				if (obj != null)
				{
					requestBody = JsonConvert.SerializeObject(obj);
				}

				var content = new StringContent (requestBody);
				// GET and DELETE pass a null object, so they send no Validation header.
				content = this.AddVerificationHeader (content, obj);

				string requestUrl  = string.Format ("{0}{1}", BaseUrl, url);
				HttpResponseMessage response = null;

				// The method name is matched case-insensitively; any unrecognised name falls
				// through to GET.
				switch (method.ToUpper())
				{
					case "POST":
						response = await _httpClient.PostAsync(requestUrl, content);
						break;
					case "PUT":
						response = await _httpClient.PutAsync(requestUrl, content);
						break;
					case "DELETE":
						response = await _httpClient.DeleteAsync (requestUrl);
						break;
					default:
						response = await _httpClient.GetAsync (requestUrl);
						break;
				}

				var responseJson = await response.Content.ReadAsStringAsync ();
				result = JsonConvert.DeserializeObject<T> (responseJson);

			} catch (Exception) {
				
			}

			return result;
		}
	}
}
