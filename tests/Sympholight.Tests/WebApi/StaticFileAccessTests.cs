using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class StaticFileAccessTests
    {
        [Fact]
        public async Task FilesOfTheShowDirectoryAreServedWhenHostingIsEnabled()
        {
            using (var host = new WebApiHost())
            {
                var folder = Directory.CreateDirectory(Path.Combine(host.Configuration.UserStorageDirectory, "New Show Directory")).FullName;
                File.WriteAllText(Path.Combine(folder, "cue.svg"), "<svg/>");
                Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client.GetAsync("/staticfileaccess/cue.svg")).StatusCode);

                await host.AuthorizeAsync();
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("/staticfileaccess/cue.svg")).StatusCode);
                host.Configuration.IsStaticFileHostingEnabled = true;
                var response = await host.Client.GetAsync("/staticfileaccess/cue.svg");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/svg+xml", response.Content.Headers.ContentType.MediaType);
                Assert.Equal("<svg/>", await response.Content.ReadAsStringAsync());
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("/staticfileaccess/cue.unknownext")).StatusCode);
            }
        }
    }
}
