using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using SympholightCore.AppConfiguration;
using Sympholight.Tests.Devices;
using SympholightServer;
using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Configuration;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Repository;
using Xunit;

namespace Sympholight.Tests.Start
{
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class RunningProgramRestApiTests
    {
        /// <summary>
        /// The running program's REST API, over HTTP on its port 5000: the configured user logs in
        /// and reads the configuration with the token.
        /// </summary>
        [Fact]
        public void TheRunningProgramServesTheRestApi()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightRest" + Guid.NewGuid().ToString("N"));
            SympholightInitialization.Initialize();
            ILifetimeScope ioc = IoC.BootstrapApplication();
            try
            {
                var configuration = Configure(ioc, root);
                // the built-in HTTPS certificate is a hidden resource: the API serves HTTP here
                configuration.EnableRestHttp = true;
                configuration.EnableRestHttps = false;
                configuration.Password = ioc.Resolve<IUserAuthorization>().CalculatePasswordHash("secret");

                var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", new string[0]));
                // the server runs until the end of its input
                var input = new OpenInput();
                Console.SetIn(input);
                var run = Task.Run(() => backend.Run());
                Assert.True(SpinWait.SpinUntil(() => Listens(5000), 60000));

                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5000/"), Timeout = TimeSpan.FromSeconds(30) })
                {
                    var login = client.PostAsync("api/auth/login", new StringContent("{\"username\":\"" + configuration.Username + "\",\"password\":\"secret\"}", Encoding.UTF8, "application/json")).Result;
                    Assert.Equal(HttpStatusCode.OK, login.StatusCode);
                    string token = (string)JObject.Parse(login.Content.ReadAsStringAsync().Result)["token"];

                    var request = new HttpRequestMessage(HttpMethod.Get, "api/configuration");
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    var read = client.SendAsync(request).Result;
                    Assert.Equal(HttpStatusCode.OK, read.StatusCode);
                    Assert.Equal(configuration.InstanceId.ToString(), (string)JObject.Parse(read.Content.ReadAsStringAsync().Result)["instanceId"]);
                }

                input.Closed.Set();
                Assert.True(run.Wait(60000));
                Assert.Equal(0, run.Result);
                backend.Dispose();
            }
            finally
            {
                Console.SetIn(TextReader.Null);
                IoC.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// With the default HTTPS-only REST API, whose certificate is a hidden resource, the API's
        /// host does not start: the error is logged, and the program still runs and shuts down.
        /// </summary>
        [Fact]
        public void ARestApiThatCannotStartIsLoggedAndTheProgramShutsDown()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightRest" + Guid.NewGuid().ToString("N"));
            SympholightInitialization.Initialize();
            ILifetimeScope ioc = IoC.BootstrapApplication();
            try
            {
                var configuration = Configure(ioc, root);
                Assert.True(configuration.EnableRestHttps);
                configuration.EnableRestHttp = false;

                var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", new string[0]));
                var input = new OpenInput();
                Console.SetIn(input);
                var run = Task.Run(() => backend.Run());
                Assert.True(SpinWait.SpinUntil(() => backend.LogAccessProvider.GetEvents().Any(e => e.Message.Contains("The REST API could not be started")), 60000));

                input.Closed.Set();
                Assert.True(run.Wait(60000));
                Assert.Equal(0, run.Result);
                backend.Dispose();
            }
            finally
            {
                Console.SetIn(TextReader.Null);
                IoC.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The running program's ENet manager finds the controller on the stand-in network (its
        /// only address left) and hands it to the program's device manager, which matches it to
        /// the device of a loaded show of its name; the engine's cycles send the universe of that
        /// device's DMX port to it.
        /// </summary>
        [Fact]
        public void TheRunningProgramFindsTheControllerAndSendsItTheEngineCyclesDmx()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightRest" + Guid.NewGuid().ToString("N"));
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Running stand-in"))
            {
                SympholightInitialization.Initialize();
                ILifetimeScope ioc = IoC.BootstrapApplication();
                try
                {
                    var configuration = Configure(ioc, root);
                    configuration.DisabledEnetIpAddresses = ENet.ENetManagerTests.AllAddressesBut(network.HostAddress).ToList();
                    var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", new string[0]));
                    var input = new OpenInput();
                    Console.SetIn(input);
                    var run = Task.Run(() => backend.Run());
                    var devices = backend.Core.DevicesManager;
                    Assert.True(SpinWait.SpinUntil(() => devices.GetInterfaces().Any(d => d.Name == "Running stand-in" && !d.IsShowElement), 60000));

                    // The show as the authoring tool makes it (the controller with a universe on its
                    // DMX port) and as its file keeps it, loaded by the program's show reader.
                    var show = new SystemModel();
                    new SystemDeviceTypeRegistration(show).RegisterSystemModelTypes();
                    var controller = show.Create(ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0), Guid.NewGuid());
                    controller.Name = "Running stand-in";
                    var universe = 1;
                    Assert.Single(controller.AssignUniversesToPorts(ref universe));
                    var file = new SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelWriter(show).SaveToPersistentModel();
                    var systemModel = ioc.Resolve<ISystemModel>();
                    backend.Core.SynchronizationTarget.ExecuteSynchronized(() => Assert.True(new SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelReader(systemModel).LoadFromPersistentModel(file)));
                    Assert.Equal("Running stand-in", devices.GetManagedDevice(systemModel.GetDevice(controller.ID)).LiveDevice?.Name);
                    Assert.True(SpinWait.SpinUntil(() => standIn.Frames.Count > 0, 10000));
                    Assert.Equal(0, standIn.Frames[0].Port);

                    input.Closed.Set();
                    Assert.True(run.Wait(60000));
                    Assert.Equal(0, run.Result);
                    backend.Dispose();
                }
                finally
                {
                    Console.SetIn(TextReader.Null);
                    IoC.Dispose();
                    Directory.Delete(root, true);
                }
            }
        }

        /// <summary>
        /// The program's paths, platform and configuration under root, as its start makes them;
        /// the core's HTTP server on a free port.
        /// </summary>
        internal static ISympholightConfigurationInternal Configure(ILifetimeScope ioc, string root)
        {
            var pathHelper = ioc.Resolve<IPathHelper>(new NamedParameter("LocalAppRoot", root), new NamedParameter("RoamingAppRoot", ""), new NamedParameter("CommonAppRoot", ""));
            string logs = pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "Logs");
            Directory.CreateDirectory(logs);
            ioc.ResolveNamed<IPlatformInformation>(Program.PlatformInformationName, new NamedParameter("userDocumentsLogs", logs));
            var configuration = ioc.Resolve<ISympholightConfigurationBuilder>().Build();
            configuration.InstanceId = CoreLifetimeManager.GetInstanceId(pathHelper);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            configuration.WebserverPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return configuration;
        }

        private static bool Listens(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        internal sealed class OpenInput : TextReader
        {
            public readonly ManualResetEvent Closed = new ManualResetEvent(false);

            public override string ReadLine()
            {
                Closed.WaitOne();
                return null;
            }
        }
    }
}
