using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using SympholightCore.AppConfiguration;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using SympholightCore.AppConfiguration.Overrides;
using Torverex.Base;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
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
    /// The instances manager pairs another Sympholight instance found on the network with its
    /// entry in the show (the cooperation device with its instance id as hardware id).
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class InstancesManagerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightInstances" + Guid.NewGuid().ToString("N"));
        private readonly SympholightConfiguration configuration = new SympholightConfiguration();
        private readonly DevicesManager devicesManager;
        private readonly ENetManager enetManager;
        private readonly CooperationManager cooperationManager = new CooperationManager(new CooperationModel());

        public InstancesManagerTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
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
            enetManager = new ENetManager(configuration, SympholightHardwareBase.PC, devicesManager, showFileManager, new RemoteInstanceManager(),
                cooperationManager, new EngineCore(new DesignTimeContent("Content")), new A.ControllerTemperatureProvider(), null, dateTime, platform);
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Another instance as the program meets it: its device info (written and read as on the
        /// wire) with its own instance id.
        /// </summary>
        private LiveENet2InterfaceSympholight CreateOtherInstance(Guid instanceId)
        {
            var port = new ENetPort("Interface test", PhysicalAddress.None, IPAddress.Parse("198.18.0.1"), IPAddress.Parse("255.255.255.0"));
            var local = new A.LocalSympholightENet2Device(port, true, new VersionNo(1, 0, 0), new VersionNo(1, 0, 0), enetManager,
                new A.ControllerTemperatureProvider(), null, ENetDeviceType.Sympholight);
            var temperature = new ENetTemperature { Prefix = ENetPrefix.Milli, Unit = ENetUnit.Celsius };
            var info = (ENetDeviceInfoSympholight) A.LocalSympholightENet2Device.CreateENetDeviceInfo(local, enetManager, "Other", 0, Guid.Empty,
                DateTime.Now, "Show", Guid.Empty, ushort.MaxValue, 0, temperature, temperature);
            info.InstanceId = instanceId;
            var bytes = info.ToByteArray();
            info = (ENetDeviceInfoSympholight) ENet2Message.Parse(bytes, bytes.Length);
            var remote = new A.SympholightRemoteENet2Device(local, info, new DateTimeProvider(configuration),
                new Torverex.Contracts.Internal.Devices.StringPropertyDescriptor("name", PropertyAccess.ReadWrite, true, "ENet.NodeName", string.Empty, 64));
            return new LiveENet2InterfaceSympholight(devicesManager, new RemoteInstanceManager(), cooperationManager, remote);
        }

        [Fact]
        public void AFoundInstanceJoinsItsShowEntryAndKeepsItWhenLost()
        {
            var instances = new InstancesManager(cooperationManager.CooperationModel, cooperationManager);
            var changes = new List<ListChangedEventArgs<ManagedCooperationDevice>>();
            instances.SympholightInstancesChanged += (sender, e) => changes.Add(e);
            var id = Guid.NewGuid();
            var live = CreateOtherInstance(id);

            instances.LiveDeviceAdded(live);
            var found = Assert.Single(instances.GetSympholightInstances());
            Assert.Same(live, found.LiveDevice);
            Assert.Null(found.CooperationDevice);
            Assert.False(found.IsShowElement);

            var entry = new CooperationDevice(cooperationManager.CooperationModel, Guid.NewGuid(), cooperationManager) { HardwareId = id };
            instances.AddSystemDevices(new[] { entry });
            var paired = Assert.Single(instances.GetSympholightInstances());
            Assert.Same(found, paired);
            Assert.Same(entry, paired.CooperationDevice);
            Assert.Same(entry, live.CooperationDevice);
            Assert.Same(paired, instances.GetManagedDevice(entry));
            Assert.Equal(ListAction.Replace, changes[changes.Count - 1].Action);

            instances.LiveDeviceRemoved(live);
            var kept = Assert.Single(instances.GetSympholightInstances());
            Assert.Null(kept.LiveDevice);
            Assert.Same(entry, kept.CooperationDevice);
        }

        [Fact]
        public void AShowEntryOfAnotherInstanceIsNotPairedWithTheFoundOne()
        {
            var instances = new InstancesManager(cooperationManager.CooperationModel, cooperationManager);
            var live = CreateOtherInstance(Guid.NewGuid());
            instances.LiveDeviceAdded(live);

            var entry = new CooperationDevice(cooperationManager.CooperationModel, Guid.NewGuid(), cooperationManager) { HardwareId = Guid.NewGuid() };
            instances.AddSystemDevices(new[] { entry });

            Assert.Equal(2, instances.GetSympholightInstances().Length);
            Assert.Null(live.CooperationDevice);
            Assert.Null(instances.GetManagedDevice(entry).LiveDevice);
        }
    }
}
