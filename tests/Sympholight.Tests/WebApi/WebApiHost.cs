using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using License;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SympholightCore.AppConfiguration;
using SympholightCore.UserAccess;
using SympholightWebApi;
using Torverex.Base.Protection;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Contracts.UserAccess;

namespace Sympholight.Tests.WebApi
{
    /// <summary>
    /// The REST API's real Startup in an in-process host, with the core services the program
    /// registers and no dongle (licence level None), as on this machine.
    /// </summary>
    internal sealed class WebApiHost : IDisposable
    {
        internal const string User = "webconfig";
        internal const string Password = "secret";

        internal WebApiHost(Action<IServiceCollection> services = null)
        {
            Configuration = new SympholightConfiguration
            {
                Username = User,
                UserStorageDirectory = Path.Combine(Path.GetTempPath(), "webapi-" + Guid.NewGuid().ToString("N")),
            };
            Configuration.Password = new UserAuthorization(Configuration).CalculatePasswordHash(Password);
            Server = new TestServer(new WebHostBuilder()
                .ConfigureServices(s =>
                {
                    s.AddSingleton<ISympholightConfiguration>(Configuration);
                    s.AddSingleton<ISympholightConfigurationInternal>(Configuration);
                    s.AddSingleton<IUserAuthorization>(new UserAuthorization(Configuration));
                    s.AddSingleton<IUserStorage>(new UserStorage(Configuration));
                    s.AddSingleton<Torverex.License.Contracts.Internal.ILicenseManager>(new LicenseManager(new ProtectionService(new IProtectionImplementation[0])));
                    services?.Invoke(s);
                })
                .UseStartup<Startup>());
            Client = Server.CreateClient();
        }

        internal SympholightConfiguration Configuration { get; }

        internal TestServer Server { get; }

        internal HttpClient Client { get; }

        internal Task<HttpResponseMessage> LoginAsync(string password)
            => Client.PostAsync("/api/auth/login", new StringContent("{\"username\":\"" + User + "\",\"password\":\"" + password + "\"}", Encoding.UTF8, "application/json"));

        /// <summary>
        /// Logs in and sends the token with every later request.
        /// </summary>
        internal async Task AuthorizeAsync()
        {
            var response = await LoginAsync(Password);
            response.EnsureSuccessStatusCode();
            var token = (string)JObject.Parse(await response.Content.ReadAsStringAsync())["token"];
            Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }

        public void Dispose()
        {
            Client.Dispose();
            Server.Dispose();
            if (Directory.Exists(Configuration.UserStorageDirectory))
            {
                Directory.Delete(Configuration.UserStorageDirectory, true);
            }
        }
    }
}
