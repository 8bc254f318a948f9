using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Core;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class HttpServerTests
    {
        public HttpServerTests()
        {
            // the program's first step: every logger repository it names exists
            Torverex.Base.SympholightInitialization.Initialize();
        }

        private sealed class EchoHandler : IHttpRequestHandler
        {
            private readonly bool protectedPaths;
            private readonly long maxLength;

            public EchoHandler(string key, bool protectedPaths = false, long maxLength = 16)
            {
                Key = key;
                this.protectedPaths = protectedPaths;
                this.maxLength = maxLength;
            }

            public string Key { get; }

            public bool RequiresAuthentication(HttpServer server, string url) => protectedPaths;

            public void Handle(HttpContext context)
            {
                if (context.Request.HttpMethod == SympholightCore.Http.Core.HttpMethod.Post)
                {
                    using (var body = new MemoryStream())
                    {
                        if (!context.GetRequestContent(body, maxLength, out string fileName))
                        {
                            context.CloseWithHttpError(HttpStatusCode.RequestEntityTooLarge);
                            return;
                        }
                        context.SendAndClose(fileName + ":" + Encoding.UTF8.GetString(body.ToArray()), "text/plain");
                    }
                    return;
                }
                context.SendAndClose(Key + " " + context.Request.Url.AbsolutePath, "text/plain");
            }
        }

        // the program's own login check, over a configuration of its own
        private static readonly IUserAuthorization Authorization = new UserAuthorization(new SympholightConfiguration());

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static HttpServer StartServer(params IHttpRequestHandler[] handlers)
        {
            var server = new HttpServer(Authorization) { NetworkInterface = "127.0.0.1", Port = FreePort(), Realm = "VCM" };
            foreach (var handler in handlers)
            {
                server.AddHandler(handler);
            }
            server.Start();
            return server;
        }

        [Fact]
        public void RequestsGoToTheLongestMatchingKey()
        {
            var server = new HttpServer(Authorization);
            var root = new EchoHandler("");
            var api = new EchoHandler("/api");
            var media = new EchoHandler("/api/media");
            var ui = new EchoHandler("/ui/");
            var hidden = new EchoHandler("174746");
            foreach (var handler in new IHttpRequestHandler[] { root, api, media, ui, hidden })
            {
                server.AddHandler(handler);
            }

            Assert.Same(media, server.FindHandler("/api/media/upload-item"));
            Assert.Same(api, server.FindHandler("/api"));
            Assert.Same(api, server.FindHandler("/api/licenses"));
            // a key only matches whole path segments
            Assert.Same(root, server.FindHandler("/apix"));
            Assert.Same(ui, server.FindHandler("/ui"));
            Assert.Same(ui, server.FindHandler("/ui/setup"));
            Assert.Same(hidden, server.FindHandler("/174746"));
            Assert.Throws<ArgumentException>(() => HttpServer.CheckForValidHandlerKey("api"));
        }

        [Fact]
        public void ProtectedPathsAskForTheConfiguredLogin()
        {
            var server = StartServer(new EchoHandler("/open"), new EchoHandler("/closed", true));
            try
            {
                string hash = Convert.ToBase64String(Authorization.GetPasswordHash("secret"));
                server.AddUser("admin", hash);
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    Assert.Equal(HttpStatusCode.OK, client.GetAsync("/open/x").Result.StatusCode);
                    var refused = client.GetAsync("/closed").Result;
                    Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                    Assert.Contains("VCM", refused.Headers.WwwAuthenticate.ToString());

                    client.DefaultRequestHeaders.Authorization = Basic("admin", "wrong");
                    Assert.Equal(HttpStatusCode.Unauthorized, client.GetAsync("/closed").Result.StatusCode);
                    client.DefaultRequestHeaders.Authorization = Basic("admin", "secret");
                    Assert.Equal("/closed /closed/a", client.GetStringAsync("/closed/a").Result);
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/nothing").Result.StatusCode);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void UploadsGiveTheFirstFilePartAndItsName()
        {
            var server = StartServer(new EchoHandler("/up"), new EchoHandler("/big", false, long.MaxValue));
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    var form = new MultipartFormDataContent("----boundary");
                    form.Add(new StringContent("field value"), "field");
                    form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("line1\r\n--line2")), "file", "show.xml");
                    Assert.Equal("show.xml:line1\r\n--line2", client.PostAsync("/up", form).Result.Content.ReadAsStringAsync().Result);

                    // a raw body is taken as it is, without a name, up to the limit
                    Assert.Equal(":raw body", client.PostAsync("/up", new StringContent("raw body")).Result.Content.ReadAsStringAsync().Result);
                    Assert.Equal(HttpStatusCode.RequestEntityTooLarge, client.PostAsync("/up", new StringContent(new string('x', 17))).Result.StatusCode);

                    // a file longer than the parser's buffers, full of near-boundaries, comes through whole
                    var text = new StringBuilder();
                    for (int i = 0; i < 20000; i++)
                    {
                        text.Append("\r\n------boundar").Append(i % 10);
                    }
                    var big = new MultipartFormDataContent("----boundary");
                    big.Add(new StringContent(text.ToString()), "file", "big.txt");
                    Assert.Equal("big.txt:" + text, client.PostAsync("/big", big).Result.Content.ReadAsStringAsync().Result);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        private static AuthenticationHeaderValue Basic(string user, string password)
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }
    }
}
