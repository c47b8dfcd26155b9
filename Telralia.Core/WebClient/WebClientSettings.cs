/*
 * Configures WebClient with a required base URL, an optional auth token, a verbosity flag and a
 * timeout that starts at 15 seconds.
 */
using System;

namespace Telralia.Core.WebClient
{
    public class WebClientSettings
    {
        public string AuthToken { get; private set; }
        public string BaseUrl { get; private set; }
        public bool Verbose { get; set; }
        public TimeSpan TimeOut { get; set; }

        public WebClientSettings(string baseUrl)
        {
            // A null or empty base URL throws ArgumentException, so a built instance always has a
            // BaseUrl.
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentException("baseUrl is not valid");
            }

            BaseUrl = baseUrl;

            TimeOut = TimeSpan.FromSeconds(15);
        }

        public WebClientSettings(string baseUrl, string authToken) : this(baseUrl)
        {
            AuthToken = authToken;
        }
    }
}
