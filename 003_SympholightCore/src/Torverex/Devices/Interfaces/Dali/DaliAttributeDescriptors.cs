using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
    /// <summary>
    /// Attributes shared by the DALI device types: the duration of the emergency light test, in
    /// seconds, as a number and as a whole number. The product's limits are not in this tree: the
    /// test time is any duration from zero on.
    /// </summary>
    public static class DaliAttributeDescriptors
    {
        public static readonly DoubleAttributeDescriptor AttributeEmergencyLightTestTime = new DoubleAttributeDescriptor("EmergencyLightTestTime", 0.0, 0.0, double.MaxValue);

        public static readonly IntAttributeDescriptor AttributeEmergencyLightTestTimeSecondsInt = new IntAttributeDescriptor("EmergencyLightTestTimeSecondsInt", 0, 0, int.MaxValue);
    }
}
