using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
    /// <summary>
    /// The Sympl DALI node and the settings of its DALI bus power supply: how the bus power
    /// starts, and after how many seconds without use it is switched off (0: never).
    /// </summary>
    public static class SymplNodeDaliTypes
    {
        public static readonly AttributeDescriptor<int> AttributeBusPowerOnStartMode = new AttributeDescriptor<int>("BusPowerOnStartMode", 0);

        public static readonly AttributeDescriptor<int> AttributeBusPowerOffTimeout = new AttributeDescriptor<int>("BusPowerOffTimeout", 0);

        public static bool IsSupportedType(ISystemDeviceType type)
        {
            return type != null && type == SymplNodeTypes.SymplDali;
        }
    }
}
