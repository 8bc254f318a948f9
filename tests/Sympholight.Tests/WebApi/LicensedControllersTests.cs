using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using SympholightWebApi;
using Torverex.License.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class LicensedControllersTests
    {
        [Fact]
        public async Task WithoutADongleEveryLicensedControllerIsRefused()
        {
            var licensed = typeof(Startup).Assembly.GetTypes()
                .Where(t => typeof(ControllerBase).IsAssignableFrom(t) && t.IsDefined(typeof(Ensure), false))
                .Select(t => "/api/" + t.Name.Substring(0, t.Name.Length - "Controller".Length).ToLowerInvariant())
                .ToArray();
            Assert.Contains("/api/systeminformation", licensed);
            Assert.Contains("/api/userstorage", licensed);
            using (var host = new WebApiHost())
            {
                await host.AuthorizeAsync();
                foreach (var route in licensed)
                {
                    // None of the controllers' services is registered, so a controller that ran
                    // would fail otherwise; the refusal stops at its message, a hidden string.
                    await Assert.ThrowsAsync<TypeInitializationException>(() => host.Client.GetAsync(route));
                }

                Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync("/api/configuration")).StatusCode);
            }
        }
    }
}
