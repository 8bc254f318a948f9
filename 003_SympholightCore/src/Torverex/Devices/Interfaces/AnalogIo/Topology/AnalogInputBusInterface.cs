using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.AnalogIo.Topology
{
    /// <summary>
    /// An analog input of a controller: the input reads as off below the low threshold and as on
    /// above the high one, and reports a change once the value moved by the event delta.
    /// </summary>
    public static class AnalogInputBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<double> AttributeThresholdLow = new AttributeDescriptor<double>("ThresholdLow", 0.0);

        public static readonly AttributeDescriptor<double> AttributeThresholdHigh = new AttributeDescriptor<double>("ThresholdHigh", 0.0);

        public static readonly AttributeDescriptor<double> AttributeEventDelta = new AttributeDescriptor<double>("EventDelta", 0.0);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(AnalogInputBusInterface), AttributeThresholdLow, AttributeThresholdHigh, AttributeEventDelta);
    }
}
