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
    public class SystemSettingsPageTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-system-" + Guid.NewGuid().ToString("N"));

        public SystemSettingsPageTests()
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
        public void AFrameRateOutOfRangeIsRefusedAndLeavesTheWholeConfigurationUnchanged()
        {
            var configuration = new SympholightConfiguration { Name = "before", EngineFps = 30, MaximumLogFileAge = 90, AutoSaveInterval = 15 };
            // as SetupAdministrativeWebUI joins them: the admin UI, the system group, the settings page
            var ui = new ContentManager(null);
            var systemConfiguration = new Menu("System Functions", "system", true);
            systemConfiguration.AddModule(new SystemSettingsPage(configuration, new PathHelper(root, root, root), null, null, null));
            ui.AddMenu(systemConfiguration);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    var answer = client.PostAsync("/ui/system/", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { OPS.K(307668), OPS.K(312015) },
                        { OPS.K(312040), "after" },
                        { OPS.K(312061), "61" },
                        { OPS.K(312111), "5" },
                        { OPS.K(312201), "10" },
                    })).Result;
                    string page = answer.Content.ReadAsStringAsync().Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Contains("<p class=\"error\">" + OPS.K(312306) + "</p>", page);
                    Assert.Equal("before", configuration.Name);
                    Assert.Equal(30, configuration.EngineFps);
                    Assert.Equal(90, configuration.MaximumLogFileAge);
                    Assert.Equal(15, configuration.AutoSaveInterval);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
