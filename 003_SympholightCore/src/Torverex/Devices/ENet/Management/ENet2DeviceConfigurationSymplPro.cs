using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.ENet.Management
{
    /// <summary>
    /// The values a Sympl Pro node reports beyond those of the Sympl nodes: its DMX output
    /// timing (in microseconds), its behaviour at start and when the connection is lost, and the
    /// climate in its chassis. No configuration of this tree registers them yet, so they read
    /// their defaults and the property grid leaves them out.
    /// </summary>
    public static class ENet2DeviceConfigurationSymplPro
    {
        public static readonly PropertyDescriptor<int> MinFrameDistanceProperty = new PropertyDescriptor<int>("MinFrameDistance", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> BreakLengthProperty = new PropertyDescriptor<int>("BreakLength", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> MabLengthProperty = new PropertyDescriptor<int>("MabLength", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> RdmBreakLengthProperty = new PropertyDescriptor<int>("RdmBreakLength", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> RdmMabLengthProperty = new PropertyDescriptor<int>("RdmMabLength", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> RdmPacketSpaceProperty = new PropertyDescriptor<int>("RdmPacketSpace", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> RdmDiscTimeoutProperty = new PropertyDescriptor<int>("RdmDiscTimeout", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> StartupBehaviorProperty = new PropertyDescriptor<int>("StartupBehavior", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<int> OfflineBehaviorProperty = new PropertyDescriptor<int>("OfflineBehavior", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<double> HumidityChassisProperty = new PropertyDescriptor<double>("HumidityChassis", PropertyAccess.ReadOnly, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<double> TemperatureChassisProperty = new PropertyDescriptor<double>("TemperatureChassis", PropertyAccess.ReadOnly, false, "{0}", 0.0);
    }
}
