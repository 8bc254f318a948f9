// Stand-in for the product's renderer (Torverex.OldRenderEngine): the DMX source of the testing
// tool (channels set by hand), merged over the show's output.
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.OldRenderEngine.Engine.TestingTool
{
    /// <summary>
    /// The slots the testing tool sets by hand, as a source of the universe merger of its own.
    /// </summary>
    public class TestingToolDmxRenderer : DmxRenderer
    {
        public TestingToolDmxRenderer(IDmxUniverseMerger merger)
            : base(merger)
        {
        }

        /// <summary>
        /// True while the testing tool drives channels.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Sets the slots of the device's DMX footprint, from its start address on the DMX line it
        /// is patched to, to <paramref name="value"/>, in the universe the merger numbers that line by.
        /// A device on no line or without a start address sets nothing.
        /// </summary>
        public void SetDevice(ISystemDevice device, byte value)
        {
            IBusInterface slave = device.FindSoleInterface(DmxSlaveBusInterface.Type);
            IBus bus = slave?.BusConnection?.Bus;
            int start = slave?.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress) ?? 0;
            if (bus == null || start < 1)
                return;

            int universe = DmxUniverseMerger.GetUniverseNumber(bus);
            int end = Math.Min(start - 1 + Math.Max(1, slave.GetAttributeValue(DmxSlaveBusInterface.Footprint)), DmxBus.DmxMaxCapacity);
            for (int slot = start - 1; slot < end; slot++)
                SetSlot(universe, slot, value);
        }
    }
}
