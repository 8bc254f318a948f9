using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using A;
using SympholightCore.AppConfiguration;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class AdministrativeWebUiTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-http-" + Guid.NewGuid().ToString("N"));

        public AdministrativeWebUiTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            // the settings folder, as the start leaves it
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ArtNetSettingsPageShowsItsValuesAndAPostChangesAndSavesThem()
        {
            var configuration = new SympholightConfiguration();
            var paths = new PathHelper(root, root, root);
            // as SetupAdministrativeWebUI joins them: the admin UI, the DMX group, the Art-Net page
            var ui = new ContentManager(null);
            var dmxFunctions = new Menu("DMX Control Functions", "Controls Symplight compatible lighting equipment", true);
            dmxFunctions.AddModule(new ArtNetSettingsPage(configuration, paths));
            ui.AddMenu(dmxFunctions);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    string page = "/ui/Controls%20Symplight%20compatible%20lighting%20equipment/";
                    string before = client.GetStringAsync(page).Result;
                    Assert.Contains("name=\"artnet\" onchange=\"toggleArtNet(this)\" >", before);

                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { OPS.K(307668), OPS.K(307689) },
                        { OPS.K(307718), OPS.K(307815) },
                    });
                    var answer = client.PostAsync(page, form).Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Contains("name=\"artnet\" onchange=\"toggleArtNet(this)\" checked>", answer.Content.ReadAsStringAsync().Result);
                    Assert.True(configuration.ArtNetEnabled);
                    Assert.False(configuration.ArtNetSync);

                    string saved = paths.GetPath(RootPathKind.UserSettings, VersionedPath.LocalPath, OPS.K(307925));
                    Assert.True(SympholightConfiguration.FromXml(File.OpenRead(saved)).ArtNetEnabled);

                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/ui/no such menu").Result.StatusCode);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
