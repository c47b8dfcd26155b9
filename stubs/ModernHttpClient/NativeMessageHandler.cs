// Stand-in for ModernHttpClient's NativeMessageHandler, the phone's native HTTP stack.
// Not the real library. The phone's network is played here: a request for a host named in the
// environment variable NATIVE_HTTP_HOSTS ("host=127.0.0.1:port,host2=...") goes, over plain http,
// to that address instead; other hosts go out unchanged.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public const string HostsVariable = "NATIVE_HTTP_HOSTS";

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var hosts = ParseHosts(Environment.GetEnvironmentVariable(HostsVariable));
            if (request.RequestUri != null && hosts.TryGetValue(request.RequestUri.Host, out var address))
            {
                var builder = new UriBuilder(request.RequestUri) { Scheme = "http" };
                var parts = address.Split(':');
                builder.Host = parts[0];
                builder.Port = parts.Length > 1 ? int.Parse(parts[1]) : 80;
                request.RequestUri = builder.Uri;
            }
            return base.SendAsync(request, cancellationToken);
        }

        private static Dictionary<string, string> ParseHosts(string value)
        {
            var hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in (value ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = entry.Split('=', 2);
                if (pair.Length == 2)
                    hosts[pair[0].Trim()] = pair[1].Trim();
            }
            return hosts;
        }
    }
}
