/*
 * Runs the WebClient against a real local HTTP server. Each test gets a new instance, so each has
 * its own HttpListener on a free loopback port under /api/, closed again in Dispose. Tests start
 * Answer before making the request, so the listener is already waiting, and await it afterwards to
 * check the method, path, auth header and body that arrived. Failures are expected as results with
 * Status false rather than as exceptions. The exceptions are missing settings and an empty base
 * URL, which throw.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telralia.Core.WebClient;
using Xunit;
using WebClient = Telralia.Core.WebClient.WebClient;

namespace Telralia.Tests
{
    public class WebClientTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUrl;

        public WebClientTests()
        {
            _baseUrl = "http://127.0.0.1:" + FreePort() + "/api/";
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
        }

        public void Dispose() => _listener.Close();

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port. The socket is stopped at once, so the
        /// port is open for the listener, or left unused in the unreachable-server test.
        /// </summary>
        internal static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        // Answers one request with the given body and hands back what was asked.
        private async Task<(string Method, string Path, string Token, string Body)> Answer(string body)
        {
            var context = await _listener.GetContextAsync();
            var request = context.Request;
            // The x-authtoken header reads null when the client sends none.
            var received = (request.HttpMethod, request.Url.AbsolutePath, request.Headers["x-authtoken"],
                new StreamReader(request.InputStream).ReadToEnd());
            var bytes = System.Text.Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            // Closing the response sends it. No status code is set, so the listener answers 200
            // whatever the body says.
            context.Response.Close();
            return received;
        }

        // The request goes to BaseUrl + url with its JSON body and token; the answer parses.
        [Fact]
        public async Task PostAndGet_SendToBaseUrl_AndParseResult()
        {
            var client = new WebClient { Settings = new WebClientSettings(_baseUrl, "secret-token") };

            var answer = Answer("{\"Status\":true,\"Data\":{\"Name\":\"n\"}}");
            // "items" appended to the /api/ base gives the path /api/items.
            var post = await client.MakePostRequestForObjectAsync<Item>("items", new Item { Name = "a" });
            var received = await answer;

            Assert.Equal(("POST", "/api/items", "secret-token", "{\"Name\":\"a\"}"), received);
            Assert.True(post.Status);
            Assert.Equal("n", post.Data.Name);

            answer = Answer("{\"Status\":false,\"Error\":\"gone\",\"ErrorCode\":404}");
            var delete = await client.MakeDeleteRequestForObjectAsync<bool>("items/1");
            Assert.Equal("DELETE", (await answer).Method);
            Assert.False(delete.Status);
            // The 404 comes from the JSON body, not from the HTTP status.
            Assert.Equal(404, delete.ErrorCode);
        }

        [Fact]
        public async Task WithoutToken_NoAuthHeaderIsSent()
        {
            var client = new WebClient { Settings = new WebClientSettings(_baseUrl) };
            var answer = Answer("{\"Status\":true,\"Data\":true}");
            await client.MakePutRequestForObjectAsync<bool>("x", 1);
            Assert.Null((await answer).Token);
        }

        [Fact]
        public async Task EmptyBody_GivesFailedResult_WithErrorCodeZero()
        {
            var client = new WebClient { Settings = new WebClientSettings(_baseUrl) };
            // An empty body cannot be parsed as a result, yet the client still returns a failed
            // result instead of throwing.
            var answer = Answer("");
            var result = await client.MakeGetRequestForObjectAsync<bool>("x");
            await answer;
            Assert.False(result.Status);
            Assert.Equal(0, result.ErrorCode);
            Assert.NotNull(result.Error);
        }

        [Fact]
        public async Task UnreachableServer_GivesFailedResultWithMessage()
        {
            // The port was found free and left unused, so nothing is listening there.
            var client = new WebClient { Settings = new WebClientSettings("http://127.0.0.1:" + FreePort() + "/") };
            var result = await client.MakeGetRequestForObjectAsync<bool>("x");
            Assert.False(result.Status);
            Assert.False(string.IsNullOrEmpty(result.Error));
        }

        [Fact]
        public async Task NoSettings_Throws_AndEmptyBaseUrlIsRejected()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => new WebClient().MakeGetRequestForObjectAsync<bool>("x"));
            // Missing settings are reported when a request is made, while the settings constructor
            // checks the base URL itself.
            Assert.Throws<ArgumentException>(() => new WebClientSettings(""));
        }

        public class Item
        {
            public string Name { get; set; }
        }
    }
}
