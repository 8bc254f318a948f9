using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
    /// <summary>
    /// The Sympl Pro nodes (Pro DMX, Pro Epix and the Pure nodes) and the settings of their DMX
    /// output: behaviour at start and when the connection is lost, and the DMX and RDM timing
    /// (in microseconds; 0 leaves the node's own value).
    /// </summary>
    public static class SymplProNodeTypes
    {
        public static readonly AttributeDescriptor<int> AttributeStartupBehavior = new AttributeDescriptor<int>("StartupBehavior", 0);

        public static readonly AttributeDescriptor<int> AttributeOfflineBehavior = new AttributeDescriptor<int>("OfflineBehavior", 0);

        public static readonly AttributeDescriptor<int> AttributeMinFrameDistance = new AttributeDescriptor<int>("MinFrameDistance", 0);

        public static readonly AttributeDescriptor<int> AttributeBreakLength = new AttributeDescriptor<int>("BreakLength", 0);

        public static readonly AttributeDescriptor<int> AttributeMabLength = new AttributeDescriptor<int>("MabLength", 0);

        public static readonly AttributeDescriptor<int> AttributeRdmBreakLength = new AttributeDescriptor<int>("RdmBreakLength", 0);

        public static readonly AttributeDescriptor<int> AttributeRdmMabLength = new AttributeDescriptor<int>("RdmMabLength", 0);

        public static readonly AttributeDescriptor<int> AttributeRdmPacketSpacing = new AttributeDescriptor<int>("RdmPacketSpacing", 0);

        public static readonly AttributeDescriptor<int> AttributeRdmDiscTimeout = new AttributeDescriptor<int>("RdmDiscTimeout", 0);

        public static readonly AttributeDescriptor<SymplDmxBaudrate> AttributeDmxBaudrate = new AttributeDescriptor<SymplDmxBaudrate>("DmxBaudrate", SymplDmxBaudrate.Baud250000);

        public static bool IsSupportedType(ISystemDeviceType type)
        {
            return type != null && (type == SymplNodeTypes.SymplProDmx || type == SymplNodeTypes.SymplProEpix || IsPure(type));
        }

        public static bool IsPure(ISystemDeviceType type)
        {
            return type != null && (type == SymplNodeTypes.SymplPure || type == SymplNodeTypes.SymplPureSalesSample);
        }
    }
}
