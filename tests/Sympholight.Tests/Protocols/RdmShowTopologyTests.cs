using System;
using System.Linq;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Model;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class RdmShowTopologyTests
    {
        [Fact]
        public void AControllerDeletedFromTheShowTakesItsDiscoveredFixturesAlong()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var manager = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var type = ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0);
            var deleted = systemModel.Create(type, Guid.NewGuid());
            var kept = systemModel.Create(type, Guid.NewGuid());
            using (var dmxInterfaces = new DmxInterfaceRepository(manager, new FunctionalInterfaceProvider(), new DiscardingDmxInReceiver()))
            using (var rdm = new SympholightRdmManager(dmxInterfaces, new RdmModelManager()))
            {
                var model = rdm.ModelManager.RunTimeModel;
                RdmModelElementId Fixture(Guid controller) =>
                    new RdmModelElementId(controller, RdmModelElementTarget.DeviceRootElement) { PortId = 0, ManufacturerId = 0x4C55, DeviceId = 0x10 };
                model.GetOrAddTopologyElement(Fixture(deleted.ID));
                model.GetOrAddTopologyElement(Fixture(kept.ID));

                var observer = new RdmShowTopologyObserver(systemModel, rdm);
                observer.Activate();
                systemModel.Delete(new[] { deleted });

                Assert.Null(model.GetTopologyElement(Fixture(deleted.ID)));
                Assert.Null(model.GetTopologyElement(new RdmModelElementId(deleted.ID, RdmModelElementTarget.Controller)));
                Assert.NotNull(model.GetTopologyElement(Fixture(kept.ID)));
            }
        }

        [Fact]
        public void AFoundDeviceIsPatchedWhileAFixtureOfTheShowSitsAtItsStartAddressBehindItsPort()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var manager = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var controller = systemModel.Create(ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0), Guid.NewGuid());
            var line = systemModel.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 1");
            controller.FindDmxOutputs().First().BusConnection = line.GetRole(DmxBus.MasterRole);
            var fixtureType = new SystemDeviceType("Torverex", null, "Fixture", null, "Fixture", false, new[] { new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type) }, null);
            var input = systemModel.Create(fixtureType, Guid.NewGuid()).FindSoleInterface(DmxSlaveBusInterface.Type);
            input.BusConnection = line.GetRole(DmxBus.SlaveRole);
            input.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, 17);
            using (var dmxInterfaces = new DmxInterfaceRepository(manager, new FunctionalInterfaceProvider(), new DiscardingDmxInReceiver()))
            using (var rdm = new SympholightRdmManager(dmxInterfaces, new RdmModelManager()))
            {
                new RdmShowTopologyObserver(systemModel, rdm).Activate();
                var model = rdm.ModelManager.RunTimeModel;
                var device = model.GetOrAddTopologyElement(new RdmModelElementId(controller.ID, RdmModelElementTarget.DeviceRootElement) { PortId = 0, ManufacturerId = 0x4C55, DeviceId = 0x10 });

                model.SetAttributeValue(device, RdmStaticDefs.DmxStartAddress, (ushort) 17);
                Assert.True(device.IsPatched);

                model.SetAttributeValue(device, RdmStaticDefs.DmxStartAddress, (ushort) 18);
                Assert.False(device.IsPatched);
            }
        }
    }
}
