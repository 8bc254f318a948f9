using System;
using System.Net;
using System.Net.Http;
using System.Text;
using A;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class LicensePageTests
    {
        public LicensePageTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
        }

        [Fact]
        public void AnUpgradeFileIsRefusedWithNoDongle()
        {
            // as SetupAdministrativeWebUI joins them: the direct output group holds the order page
            // and the licence upgrade page, both reading the posted form
            var ui = new ContentManager(null);
            var videoManagement = new Menu("Direct Output Configuration", "video", true);
            videoManagement.AddModule(new DTS());
            videoManagement.AddModule(new MTS());
            ui.AddMenu(videoManagement);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port), Timeout = TimeSpan.FromSeconds(30) })
                {
                    var upload = new MultipartFormDataContent("----boundary");
                    upload.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("upgrade")), "file", "credits.upd");
                    var answer = client.PostAsync("/ui/video/" + OPS.K(309971), upload).Result;
                    string page = answer.Content.ReadAsStringAsync().Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    // the file is read and refused: no dongle takes it (the page's hidden texts are their numbers)
                    Assert.Contains(OPS.K(311366), page);
                    Assert.DoesNotContain(OPS.K(311566), page);
                    Assert.DoesNotContain(OPS.K(311113), page);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
