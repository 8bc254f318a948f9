using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using A;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.License.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class DirectOutputPagesTests
    {
        public DirectOutputPagesTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
        }

        // the graphics capability the page reports; the machine's own (DirectXCapsUi) has none
        private sealed class Direct3D11Caps : Torverex.Devices.IDirectXCapsUi
        {
            public DirectXCapabilities AvailableCaps => DirectXCapabilities.V11WithSm50;

            public event EventHandler<ValueChangedEventArgs<DirectXCapabilities>> DirectXSurfaceLost
            {
                add { }
                remove { }
            }

            public event EventHandler DeviceChanged
            {
                add { }
                remove { }
            }
        }

        [Fact]
        public void DirectOutputPagesRenderWithNoDongleAndRefuseAnOrderString()
        {
            // as SetupAdministrativeWebUI joins them: the admin UI, the direct output group with the
            // capability/dongle page, the order page and the upgrade page
            var ui = new ContentManager(null);
            var videoManagement = new Menu("Direct Output Configuration", "video", true);
            videoManagement.AddModule(new YTS(new Direct3D11Caps()));
            videoManagement.AddModule(new DTS());
            videoManagement.AddModule(new MTS());
            ui.AddMenu(videoManagement);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    var answer = client.GetAsync("/ui/video/").Result;
                    string page = answer.Content.ReadAsStringAsync().Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Contains("<th>directXVersion</th><td>" + OPS.K(309444) + "</td>", page);
                    // no dongle answers here: type, number and features keep their defaults
                    Assert.Contains("<th>dongleType</th><td>" + OPS.K(1566) + "</td>", page);
                    Assert.Contains("<th>features</th><td>" + OPS.K(1566) + "</td>", page);
                    Assert.Contains("<th>degreeOfProtection</th><td>0</td>", page);
                    Assert.Contains("<th>features</th><td></td>", page);

                    // an order for one more node: with no dongle there is no order string
                    var order = client.PostAsync("/ui/video/", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { OPS.K(309994), OPS.K(310011) },
                        { OPS.K(310134), "1" },
                    })).Result.Content.ReadAsStringAsync().Result;
                    Assert.Contains("<p class=\"error\">" + OPS.K(310871) + "</p>", order);
                    Assert.Contains("<th>newDongleId</th><td></td>", order);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
