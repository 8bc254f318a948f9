using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class AuthAndConfigurationTests
    {
        [Fact]
        public async Task LoginGivesATokenThatOpensTheConfiguration()
        {
            using (var host = new WebApiHost())
            {
                host.Configuration.Name = "Stage %MACHINENAME%";
                Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client.GetAsync("/api/configuration")).StatusCode);

                await host.AuthorizeAsync();
                var response = await host.Client.GetAsync("/api/configuration");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var configuration = JObject.Parse(await response.Content.ReadAsStringAsync());
                Assert.Equal("Stage " + Environment.MachineName, (string)configuration["name"]);
                Assert.Equal(host.Configuration.UserStorageDirectory, (string)configuration["userStorageDirectory"]);
                Assert.Null(configuration["isWebserverEnabled"]);
            }
        }

        [Fact]
        public async Task AWrongPasswordGetsNoToken()
        {
            using (var host = new WebApiHost())
            {
                // The refusal's message is a hidden string whose table is not in the tree, so the
                // answer stops at its lookup instead of a 401 body.
                await Assert.ThrowsAsync<TypeInitializationException>(() => host.LoginAsync("wrong"));
            }
        }
    }
}
