using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using A;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Pages;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Http
{
    public class SacnSettingsPageTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-sacn-" + Guid.NewGuid().ToString("N"));

        public SacnSettingsPageTests()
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
        public void SacnPageShowsItsValuesAndAPostFromItsFormChangesAndSavesThem()
        {
            var configuration = new SympholightConfiguration { SacnEnabled = false, SacnUseOptimizedTiming = true };
            var paths = new PathHelper(root, root, root);
            // as SetupAdministrativeWebUI joins them: the admin UI, the DMX group, the sACN page
            var ui = new ContentManager(null);
            var dmxFunctions = new Menu("DMX Control Functions", "dmx", true);
            dmxFunctions.AddModule(new SacnSettingsPage(configuration, paths));
            ui.AddMenu(dmxFunctions);
            var server = HttpServerTests.StartServer(ui);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    string before = client.GetStringAsync("/ui/dmx/").Result;
                    Assert.Contains("name=\"sacn\" />", before);
                    Assert.Contains("name=\"sacn_optimization\" checked />", before);
                    Assert.Contains("name=\"requesteduri\" value=\"sacn\"", before);

                    // a post of another page's form changes nothing
                    var other = client.PostAsync("/ui/dmx/", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "requesteduri", "artnet" },
                        { "sacn", "on" },
                    })).Result;
                    Assert.Equal(HttpStatusCode.OK, other.StatusCode);
                    Assert.False(configuration.SacnEnabled);
                    Assert.True(configuration.SacnUseOptimizedTiming);

                    // the page's own form: a ticked box posts "on", an unticked one nothing; with
                    // no settings folder the values apply but cannot be saved, and the page says so
                    var form = new Dictionary<string, string>
                    {
                        { "requesteduri", "sacn" },
                        { "sacn", "on" },
                    };
                    var unsaved = client.PostAsync("/ui/dmx/", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
                    Assert.Contains("The sACN settings could not be saved.", unsaved);
                    Assert.Contains("name=\"sacn\" checked />", unsaved);
                    Assert.True(configuration.SacnEnabled);
                    Assert.False(configuration.SacnUseOptimizedTiming);

                    string saved = paths.GetPath(RootPathKind.Persist, VersionedPath.Versioned, "Settings.xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(saved));
                    var answer = client.PostAsync("/ui/dmx/", new FormUrlEncodedContent(form)).Result;
                    string after = answer.Content.ReadAsStringAsync().Result;
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                    Assert.Contains("The sACN settings were applied.", after);
                    Assert.DoesNotContain("could not be saved", after);
                    using (var stream = File.OpenRead(saved))
                    {
                        var read = SympholightConfiguration.FromXml(stream);
                        Assert.True(read.SacnEnabled);
                        Assert.False(read.SacnUseOptimizedTiming);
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
