using System;
using System.Net;
using System.Net.Http;
using Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;
using Xunit;

namespace Sympholight.Tests.Http
{
    /// <summary>
    /// The web UI gateway describes the gateway to the web UI under /sympholight/webui.
    /// </summary>
    public class GatewayTests
    {
        [Fact]
        public void TheGatewayAnswersItsDescriptionAndSendsTheBareKeyToTheStartPage()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var server = HttpServerTests.StartServer(new GatewayRequestHandler());
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    var data = client.GetAsync("/sympholight/webui/data").Result;
                    Assert.Equal(HttpStatusCode.OK, data.StatusCode);
                    Assert.Equal("application/json", data.Content.Headers.ContentType.MediaType);
                    Assert.Contains("\"nm\":\"_New Device\"", data.Content.ReadAsStringAsync().Result);

                    Assert.Contains("url=/sympholight/webui/index.html", client.GetStringAsync("/sympholight/webui/").Result);
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/sympholight/webui/other").Result.StatusCode);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TheGatewayDescriptionIsOneJsonObject()
        {
            var description = Newtonsoft.Json.Linq.JObject.Parse(new GatewayTemplate().TransformText());

            Assert.Equal("_New Device", (string)description["io"][0]["nm"]);
        }
    }
}
