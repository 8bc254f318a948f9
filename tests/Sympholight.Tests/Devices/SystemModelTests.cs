using System;
using System.Collections.Generic;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Repository;
using Xunit;

namespace Sympholight.Tests.Devices
{
    public class SystemModelTests
    {
        private static SystemDeviceType DeviceType(string model, params BusInterfaceDescriptor[] busInterfaces)
        {
            return new SystemDeviceType("Torverex", null, model, null, model, false, busInterfaces, null);
        }

        [Fact]
        public void AFixtureTakesItsDmxStartAddressFromTheShowTextAndRefusesTextItCannotRead()
        {
            var model = new SystemModel();
            var fixture = model.Create(DeviceType("Fixture", new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type)), Guid.NewGuid());
            var changes = new List<IAttributeAccessorBase>();
            model.AttributeChanged += (sender, e) => changes.Add(e.Attribute);

            var input = fixture.FindSoleInterface(DmxSlaveBusInterface.Type);
            Assert.Equal(1, input.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress));

            var startAddress = input.FindAttribute(DmxSlaveBusInterface.AttributeStartAddress.Identifier);
            Assert.True(startAddress.TryParse("101"));
            Assert.Equal(101, input.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress));
            Assert.Same(startAddress, Assert.Single(changes));

            Assert.False(startAddress.TryParse("seven"));
            Assert.Equal(101, input.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress));
            Assert.Single(changes);
        }

        [Fact]
        public void AnInterfaceConnectedToADmxLineIsListedUnderItsRole()
        {
            var model = new SystemModel();
            var controller = model.Create(DeviceType("Controller",
                new BusInterfaceDescriptor("DMX 1", DmxMasterBusInterface.Type),
                new BusInterfaceDescriptor("DMX 2", DmxMasterBusInterface.Type)), Guid.NewGuid());
            var fixture = model.Create(DeviceType("Fixture", new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type)), Guid.NewGuid());
            var line = model.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 1");
            var connections = new List<string>();
            model.DeviceConnected += (sender, e) => connections.Add("+" + e.BusInterface.Descriptor.Name + " " + e.BusRole.Description.Name);
            model.DeviceDisconnected += (sender, e) => connections.Add("-" + e.BusInterface.Descriptor.Name + " " + e.BusRole.Description.Name);

            // Two DMX ports: none is the sole one.
            Assert.Null(controller.FindSoleInterface(DmxMasterBusInterface.Type));
            Assert.Equal(2, controller.GetInterfaces(DmxMasterBusInterface.Type).Count);
            Assert.Null(fixture.FindSoleInterface(DmxMasterBusInterface.Type));

            var port = controller.FindBusInterface("DMX 2");
            var input = fixture.FindSoleInterface(DmxSlaveBusInterface.Type);
            port.BusConnection = line.GetRole(DmxBus.MasterRole);
            input.BusConnection = line.GetRole(DmxBus.SlaveRole);

            Assert.Same(port, Assert.Single(line.GetRole(DmxBus.MasterRole).Devices));
            Assert.Same(input, Assert.Single(line.GetRole(DmxBus.SlaveRole).Devices));
            Assert.Equal(DmxBus.DmxMaxCapacity, ((AttributeAccessor<int>) line.FindAttribute(DmxBus.AttributeChannels.Identifier)).Value);

            // Moved to the master role it leaves the slave role.
            input.BusConnection = line.GetRole(DmxBus.MasterRole);
            Assert.Empty(line.GetRole(DmxBus.SlaveRole).Devices);
            Assert.Equal(new[] { "+DMX 2 Master", "+DMX in Slave", "-DMX in Slave", "+DMX in Master" }, connections);
        }

        [Fact]
        public void TheShowsPatchIsReadBackAsItWasSaved()
        {
            var controllerType = DeviceType("Controller", new BusInterfaceDescriptor("DMX 1", DmxMasterBusInterface.Type), new BusInterfaceDescriptor("DMX 2", DmxMasterBusInterface.Type));
            var fixtureType = DeviceType("Fixture", new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type));
            SystemModel NewModel()
            {
                var model = new SystemModel();
                model.RegisterDeviceType(controllerType);
                model.RegisterDeviceType(fixtureType);
                model.RegisterBusType(DmxBus.Type);
                return model;
            }

            var saved = NewModel();
            var controller = saved.Create(controllerType, Guid.NewGuid());
            controller.Name = "Stage left";
            var fixture = saved.Create(fixtureType, Guid.NewGuid());
            fixture.Name = "Wash 1";
            Assert.True(fixture.FindSoleInterface(DmxSlaveBusInterface.Type).FindAttribute(DmxSlaveBusInterface.AttributeStartAddress.Identifier).TryParse("17"));
            var line = saved.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 1");
            controller.FindBusInterface("DMX 2").BusConnection = line.GetRole(DmxBus.MasterRole);
            fixture.FindSoleInterface(DmxSlaveBusInterface.Type).BusConnection = line.GetRole(DmxBus.SlaveRole);

            var file = new PersistentModelWriter(saved).SaveToPersistentModel();
            var loaded = NewModel();
            var created = new List<ISystemDevice>();
            loaded.DevicesCreated += (sender, e) => created.AddRange(e.Devices);
            Assert.True(new PersistentModelReader(loaded).LoadFromPersistentModel(file));

            // Announced once, at the end of the load, with their names.
            Assert.Equal(new[] { "Stage left", "Wash 1" }, created.ConvertAll(d => d.Name));
            var loadedFixture = loaded.GetDevice(fixture.ID);
            var input = loadedFixture.FindSoleInterface(DmxSlaveBusInterface.Type);
            Assert.Equal(17, input.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress));
            var loadedLine = loaded.GetBus(line.ID);
            Assert.Equal("Line 1", loadedLine.Name);
            Assert.Same(input, Assert.Single(loadedLine.GetRole(DmxBus.SlaveRole).Devices));
            Assert.Same(loaded.GetDevice(controller.ID).FindBusInterface("DMX 2"), Assert.Single(loadedLine.GetRole(DmxBus.MasterRole).Devices));
        }

        [Fact]
        public void NewControllersGetSuccessiveUniversesOnThePortsThatHaveNone()
        {
            var model = new SystemModel();
            var controllerType = DeviceType("Controller", new BusInterfaceDescriptor("DMX 1", DmxMasterBusInterface.Type), new BusInterfaceDescriptor("DMX 2", DmxMasterBusInterface.Type));
            var first = model.Create(controllerType, Guid.NewGuid());
            var second = model.Create(controllerType, Guid.NewGuid());
            var existing = model.Create(DmxBus.Type, Guid.NewGuid(), -1, "7");
            second.FindBusInterface("DMX 1").BusConnection = existing.GetRole(DmxBus.MasterRole);

            var universe = 1;
            var lines = new List<IBus>(first.AssignUniversesToPorts(ref universe));
            lines.AddRange(second.AssignUniversesToPorts(ref universe));

            Assert.Equal(new[] { "1", "2", "3" }, lines.ConvertAll(line => line.Name));
            Assert.Equal(4, universe);
            Assert.Same(first.FindBusInterface("DMX 2"), Assert.Single(lines[1].GetRole(DmxBus.MasterRole).Devices));
            // The port already on a line keeps it.
            Assert.Same(existing, second.FindBusInterface("DMX 1").BusConnection.Bus);
            Assert.Same(second.FindBusInterface("DMX 2"), Assert.Single(lines[2].GetRole(DmxBus.MasterRole).Devices));
        }

        [Fact]
        public void AFoundControllerPutIntoTheShowIsReadBackWithItsType()
        {
            var saved = new SystemModel();
            new SystemDeviceTypeRegistration(saved).RegisterSystemModelTypes();
            var controllerType = ENetDeviceTypeMappings.FindSystemDeviceType(ENetDeviceType.DmxController, 0);
            var controller = saved.Create(controllerType, Guid.NewGuid());
            controller.Name = "Stage left";

            var file = new PersistentModelWriter(saved).SaveToPersistentModel();
            var loaded = new SystemModel();
            new SystemDeviceTypeRegistration(loaded).RegisterSystemModelTypes();
            Assert.True(new PersistentModelReader(loaded).LoadFromPersistentModel(file));

            var readBack = loaded.GetDevice(controller.ID);
            Assert.Same(controllerType, readBack.Type);
            Assert.Equal("Stage left", readBack.Name);
        }
    }
}
