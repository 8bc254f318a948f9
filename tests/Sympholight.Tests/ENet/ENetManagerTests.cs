using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Autofac;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using Sympholight.Tests.Devices;
using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Repository;
using Torverex.DistributedData;
using Torverex.EDmx;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.ENet
{
    /// <summary>
    /// The local ENet device reads the licence state from the container, as in the program (no
    /// dongle here: the protection service has no implementation).
    /// </summary>
    internal sealed class ENetTestModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ProtectionService>().As<IProtectionService>().SingleInstance().IfNotRegistered(typeof(IProtectionService));
        }
    }

    /// <summary>
    /// The program's ENet manager on this machine's side of a stand-in network: it opens its
    /// port on the adapter address and finds the stand-in controller.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class ENetManagerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightENet" + Guid.NewGuid().ToString("N"));

        public ENetManagerTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        private ENetManager CreateManager(SympholightConfiguration configuration, out DevicesManager devicesManager)
        {
            var pool = new InstanceRepositoryPool();
            var systemModel = new SystemModel();
            var models = new ModelLifetimeManager(systemModel, new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
            var pathHelper = new PathHelper(root, root, root);
            var mediaManager = new MediaManager(pathHelper);
            var platform = new PlatformFeaturesPi();
            var scheduler = new WorkflowScheduler();
            var dateTime = new DateTimeProvider(configuration);
            var showFileManager = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                dateTime, platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            devicesManager = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            return new ENetManager(configuration, SympholightHardwareBase.PC, devicesManager, showFileManager, new RemoteInstanceManager(),
                new CooperationManager(new CooperationModel()), new EngineCore(new DesignTimeContent("Content")), new A.ControllerTemperatureProvider(),
                null, dateTime, platform);
        }

        /// <summary>
        /// Every IPv4 address of this machine but the given one: the filter that leaves the
        /// manager one port, on the stand-in network.
        /// </summary>
        internal static string[] AllAddressesBut(IPAddress address)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(address))
                .Select(a => a.ToString())
                .ToArray();
        }

        [Fact]
        public void TheManagerOpensItsPortAndFindsTheStandInController()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var configuration = new SympholightConfiguration();
                var manager = CreateManager(configuration, out _);
                var found = new BlockingCollection<ENetDeviceEventArgs>();
                manager.DeviceFound += (sender, e) => found.Add(e);
                manager.InterfaceFilter = AllAddressesBut(network.HostAddress);
                manager.Enable();
                try
                {
                    Assert.Equal(new[] { network.HostAddress }, manager.LocalIPsWithEnet.ToArray());
                    Assert.Contains(network.HostAddress.ToString(), configuration.EnabledEnetIpAddresses);

                    Assert.True(found.TryTake(out var e, 5000));
                    Assert.Equal("Stage left", e.Device.Device.Name);
                    Assert.Equal(network.ControllerAddress, e.Device.Device.IpAddress);
                    Assert.Single(manager.GetDeviceArray());
                    // The program asked who is there on its port.
                    Assert.True(standIn.WhoIsThereCount > 0);
                }
                finally
                {
                    manager.Disable();
                }

                Assert.Empty(manager.LocalIPsWithEnet);
                Assert.Empty(configuration.EnabledEnetIpAddresses);
            }
        }

        [Fact]
        public void AnAddressFilteredWhileEnabledLosesItsPortAndIsOpenedAgainWhenFreed()
        {
            using (var network = new StandInNetwork())
            {
                var configuration = new SympholightConfiguration();
                var manager = CreateManager(configuration, out _);
                var others = AllAddressesBut(network.HostAddress);
                manager.InterfaceFilter = others;
                manager.Enable();
                try
                {
                    Assert.Equal(new[] { network.HostAddress }, manager.LocalIPsWithEnet.ToArray());

                    manager.InterfaceFilter = others.Concat(new[] { network.HostAddress.ToString() }).ToArray();
                    Assert.Empty(manager.LocalIPsWithEnet);
                    Assert.Empty(configuration.EnabledEnetIpAddresses);

                    manager.InterfaceFilter = others;
                    Assert.Equal(new[] { network.HostAddress }, manager.LocalIPsWithEnet.ToArray());
                    Assert.Equal(new[] { network.HostAddress.ToString() }, configuration.EnabledEnetIpAddresses.ToArray());
                }
                finally
                {
                    manager.Disable();
                }
            }
        }
    }
}
