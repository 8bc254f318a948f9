using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Xunit;

namespace Sympholight.Tests.Wpf
{
    public class BusNamingTests
    {
        [Fact]
        public void ASuggestedBusNameIsTakenUntilTheBusIsDeletedWhichAlsoDisconnectsItsDevices()
        {
            var model = new SystemModel();
            var names = model.FindUniqueNameComponent(DmxBus.Type);
            var first = model.Create(DmxBus.Type, Guid.NewGuid(), -1, names.SuggestName("Universe 1"));
            Assert.Equal("Universe 1", first.Name);
            Assert.Equal("Universe 1 2", names.SuggestName("Universe 1"));

            var fixture = model.Create(new SystemDeviceType("Torverex", null, "Fixture", null, "Fixture", false,
                new[] { new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type) }, null), Guid.NewGuid());
            var input = fixture.FindSoleInterface(DmxSlaveBusInterface.Type);
            input.BusConnection = first.GetRole(DmxBus.SlaveRole);

            model.Delete(first);

            Assert.DoesNotContain(first, model.Busses);
            Assert.Null(input.BusConnection);
            Assert.Equal("Universe 1", names.SuggestName("Universe 1"));
        }
    }
}
