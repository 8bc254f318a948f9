using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.ENet.Management
{
    /// <summary>
    /// The settings of the first analog input of a Sympl Input node: the thresholds below and
    /// above which it reads as off and on, and the change that is reported as an event.
    /// </summary>
    public static class ENet2DeviceConfigurationSymplInputProperties
    {
        public static readonly PropertyDescriptor<double> ThresholdOff1Property = new PropertyDescriptor<double>("ThresholdOff1", PropertyAccess.ReadWrite, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<double> ThresholdOn1Property = new PropertyDescriptor<double>("ThresholdOn1", PropertyAccess.ReadWrite, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<double> EventDelta1Property = new PropertyDescriptor<double>("EventDelta1", PropertyAccess.ReadWrite, false, "{0}", 0.0);
    }
}
