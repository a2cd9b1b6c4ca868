/*
 * Tests the REST helpers against a local HTTP server created once for the test class through
 * xUnit's IClassFixture. EchoServer answers every request with JSON carrying the method, path and
 * query, Authorization header and raw body. Each test therefore sends through APIExecutor,
 * requires status OK, deserializes with APIResponse and compares what the server actually
 * received. Parallel loops use distinct values per iteration to show concurrent calls don't mix up
 * queries, tokens or bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ELVABEX.Web.Helper.Rest;
using ELVABEX.Web.Models.Model;
using Newtonsoft.Json;
using RestSharp;
using Xunit;

namespace ELVABEX.Web.Helper.Tests
{
    public class Echo : BaseEntity
    {
        public string Method { get; set; }
        public string PathAndQuery { get; set; }
        public string Authorization { get; set; }
        public string Body { get; set; }
    }

    // An HTTP server on 127.0.0.1 that answers each request with what it received, as JSON.
    public sealed class EchoServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }

        public EchoServer()
        {
            // Binding port 0 makes the system pick a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // the parallel calls below block pool threads; without this Mono adds them too slowly
            ThreadPool.SetMinThreads(50, 50);
            Task.Run(Serve);
        }

        /// <summary>
        /// Handles one request at a time: each is read, answered and closed before the next
        /// GetContextAsync.
        /// </summary>
        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // After Dispose closes the listener, the pending wait throws; returning ends the
                // loop quietly.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var echo = new Echo
                {
                    Method = context.Request.HttpMethod,
                    PathAndQuery = context.Request.Url.PathAndQuery,
                    Authorization = context.Request.Headers["Authorization"],
                    Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                };
                byte[] answer = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(echo));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                // Close completes the response; without it the client would keep waiting for the
                // body to end.
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }

    public class RestTests : IClassFixture<EchoServer>
    {
        private readonly EchoServer server;

        public RestTests(EchoServer server) => this.server = server;

        /// <summary>
        /// A non-200 status fails the test before any parsing is tried.
        /// </summary>
        private static Echo Read(IRestResponse response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return APIResponse<Echo>.GetResponse(response.Content);
        }

        [Fact]
        public void BaseUriTakesTokenOnlyWhenAskedAndBothGiven()
        {
            // The token becomes a path segment only when the flag is true and the token is
            // non-empty.
            Assert.Equal("http://api/t1", APIConnect.BaseAPIURIConnect("http://api", "t1", true));
            Assert.Equal("http://api", APIConnect.BaseAPIURIConnect("http://api", "t1", false));
            Assert.Equal("http://api", APIConnect.BaseAPIURIConnect("http://api", "", true));
        }

        [Fact]
        public void GetSendsQueryAndAuthorization()
        {
            // Parameters are expected in the query string, and a call without a token sends no
            // Authorization header.
            var prams = new Dictionary<string, object> { { "page", 2 } };
            Echo echo = Read(APIExecutor.Get(server.Url + "/items", prams, "Bearer t1"));
            Assert.Equal("GET", echo.Method);
            Assert.Equal("/items?page=2", echo.PathAndQuery);
            Assert.Equal("Bearer t1", echo.Authorization);

            Assert.Null(Read(APIExecutor.Get(server.Url + "/items")).Authorization);

            // 40 concurrent calls each send 30 parameters and a token of their own number. The
            // single combined assertion also checks that query order follows dictionary insertion
            // order.
            Parallel.For(0, 40, i =>
            {
                var many = Enumerable.Range(0, 30).ToDictionary(k => "p" + k, k => (object)i);
                Echo own = Read(APIExecutor.Get(server.Url + "/items/" + i, many, "Bearer " + i));
                Assert.Equal("/items/" + i + "?" + string.Join("&", many.Select(p => p.Key + "=" + i)) + " Bearer " + i, own.PathAndQuery + " " + own.Authorization);
            });
        }

        [Fact]
        public void PostSendsQueryAndJsonBody()
        {
            var prams = new Dictionary<string, object> { { "id", 5 } };
            // With only a dictionary, Post is expected to put the parameters in the query string
            // too.
            Echo echo = Read(APIExecutor.Post(server.Url + "/run", prams, "Bearer t2"));
            Assert.Equal("POST", echo.Method);
            Assert.Equal("/run?id=5", echo.PathAndQuery);
            Assert.Equal("Bearer t2", echo.Authorization);

            // The object overload sends the entity as a JSON body, which the next assertion parses
            // back from the echoed text.
            echo = Read(APIExecutor<Echo>.Post(server.Url + "/one", new Echo { Body = "sent" }, "Bearer t3"));
            Assert.Equal("Bearer t3", echo.Authorization);
            Assert.Equal("sent", APIResponse<Echo>.GetResponse(echo.Body).Body);

            var list = new List<Echo> { new Echo { Method = "a" }, new Echo { Method = "b" } };
            // Parameters go to the query while the list becomes a JSON array body; a null token
            // sends no Authorization header.
            echo = Read(APIExecutor<Echo>.Post(server.Url + "/many", prams, list, null));
            Assert.Equal("/many?id=5", echo.PathAndQuery);
            Assert.Null(echo.Authorization);
            Assert.Equal(new[] { "a", "b" }, APIResponse<Echo>.GetListResponse(echo.Body).ConvertAll(e => e.Method));

            // The same cross-call check as the GET loop, now also comparing each echoed body.
            Parallel.For(0, 40, i =>
            {
                var many = Enumerable.Range(0, 30).ToDictionary(k => "p" + k, k => (object)i);
                Echo own = Read(APIExecutor<Echo>.Post(server.Url + "/many/" + i, many, new List<Echo> { new Echo { Body = "sent " + i } }, "Bearer " + i));
                Assert.Equal("/many/" + i + "?" + string.Join("&", many.Select(p => p.Key + "=" + i)) + " Bearer " + i + " sent " + i,
                    own.PathAndQuery + " " + own.Authorization + " " + string.Join(",", APIResponse<Echo>.GetListResponse(own.Body).Select(e => e.Body)));
            });
        }
    }
}
