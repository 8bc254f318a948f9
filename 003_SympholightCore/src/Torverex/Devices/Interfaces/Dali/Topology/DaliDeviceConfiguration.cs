using Torverex.Base.Devices;
using Torverex.Contracts.Dali;
using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
    /// <summary>
    /// The values of a device found on a DALI line, as the property grid shows them: its name,
    /// the kind of DALI device, the system device type it is shown as and the state it last
    /// reported. A live DALI device registers those it has.
    /// </summary>
    public abstract class DaliDeviceConfiguration : DeviceConfiguration
    {
        public static readonly PropertyDescriptor<DaliDeviceTypes> DeviceType = new PropertyDescriptor<DaliDeviceTypes>("DeviceType", PropertyAccess.ReadOnly, false, "{0}", default(DaliDeviceTypes));

        public static readonly PropertyDescriptor<string> SystemDeviceType = new PropertyDescriptor<string>("SystemDeviceType", PropertyAccess.ReadOnly, false, "{0}", string.Empty);

        public static readonly PropertyDescriptor<string> DeviceStatus = new PropertyDescriptor<string>("DeviceStatus", PropertyAccess.ReadOnly, false, "{0}", string.Empty);

        protected DaliDeviceConfiguration(StringPropertyDescriptor nameProperty)
            : base(nameProperty)
        {
        }
    }
}
