using System;
using System.IO;
using System.Net;
using System.Net.Http;
using A;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Actions.Pages.Settings.Network;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class RestApiSettingsPageTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-rest-" + Guid.NewGuid().ToString("N"));

        public RestApiSettingsPageTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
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
        public void AMultipartPostSwitchesTheRestApiAndSavesIt()
        {
            var configuration = new SympholightConfiguration { EnableRestHttp = false, EnableRestHttps = true };
            var paths = new PathHelper(root, root, root);
            // the versioned settings folder, as the start leaves it (its logs are there)
            string saved = paths.GetPath(RootPathKind.Settings, VersionedPath.Current, EHC.H(271937));
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            // as SetupAdministrativeWebUI joins them: the system group reads a posted form for its
            // settings page, and the REST API page then reads the same body as multipart
            var ui = new ContentManager(null);
            var systemConfiguration = new Menu("System Functions", "system", true);
            systemConfiguration.AddModule(new SystemSettingsPage(configuration, paths, null, null, null));
            systemConfiguration.AddModule(new NetworkSettingsAction(SympholightHardwareBase.Master, configuration, paths));
            ui.AddMenu(systemConfiguration);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port), Timeout = TimeSpan.FromSeconds(30) })
                {
                    var form = new MultipartFormDataContent("----boundary");
                    form.Add(new StringContent(EHC.H(271076)), EHC.H(271047));
                    var answer = client.PostAsync("/ui/system/" + EHC.H(177209), form).Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    string page = answer.Content.ReadAsStringAsync().Result;
                    Assert.Contains(EHC.H(271601), page);
                    Assert.DoesNotContain(EHC.H(271763), page);
                    // the form sets every flag: REST over HTTP on, the unsent HTTPS flag off
                    Assert.True(configuration.EnableRestHttp);
                    Assert.False(configuration.EnableRestHttps);

                    using (var stream = File.OpenRead(saved))
                    {
                        Assert.True(SympholightConfiguration.FromXml(stream).EnableRestHttp);
                    }
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
