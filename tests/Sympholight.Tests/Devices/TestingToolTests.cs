using System;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.OldRenderEngine.Dmx;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Engine.TestingTool;
using Xunit;

namespace Sympholight.Tests.Devices
{
    public class TestingToolTests
    {
        [Fact]
        public void ATestedDeviceLightsItsFootprintOnItsLinesUniverseAndAnUnpatchedOneNothing()
        {
            var model = new SystemModel();
            var fixtureType = new SystemDeviceType("Torverex", null, "Fixture", null, "Fixture", false, new[] { new BusInterfaceDescriptor("DMX in", DmxSlaveBusInterface.Type) }, null);
            model.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 1");
            var line = model.Create(DmxBus.Type, Guid.NewGuid(), -1, "Line 2");
            var patched = model.Create(fixtureType, Guid.NewGuid());
            var input = patched.FindSoleInterface(DmxSlaveBusInterface.Type);
            input.BusConnection = line.GetRole(DmxBus.SlaveRole);
            input.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, 510);
            input.SetAttributeValue(DmxSlaveBusInterface.Footprint, 4);
            var unpatched = model.Create(fixtureType, Guid.NewGuid());
            unpatched.FindSoleInterface(DmxSlaveBusInterface.Type).BusConnection = line.GetRole(DmxBus.SlaveRole);
            unpatched.FindSoleInterface(DmxSlaveBusInterface.Type).SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, 0);

            var merger = new DmxUniverseMerger(null, new EngineCore(new DesignTimeContent("Content")));
            var testingTool = new TestingToolDmxRenderer(merger);
            testingTool.SetDevice(unpatched, 255);
            Assert.Empty(merger.Merge(0));

            testingTool.SetDevice(patched, 255);
            var frame = merger.Merge(0);
            // The second DMX line is universe 1; the footprint ends with the universe.
            Assert.Equal(new byte[] { 0, 255, 255, 255 }, Assert.Single(frame.Values).Skip(508));
            Assert.Equal(1, Assert.Single(frame.Keys));
        }
    }
}
