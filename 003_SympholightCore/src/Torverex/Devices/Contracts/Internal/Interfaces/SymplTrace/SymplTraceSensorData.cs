using Torverex.Devices.Description;

namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
    /// <summary>
    /// One value a SymplTrace device sends: what was measured and the value.
    /// </summary>
    public sealed class SymplTraceSensorData
    {
        public SymplTraceSensorData(SensorDataClassification classification, TorverexSensorType sensorType, double value)
        {
            Classification = classification;
            SensorType = sensorType;
            Value = value;
        }

        public SensorDataClassification Classification { get; }

        public TorverexSensorType SensorType { get; }

        public double Value { get; }
    }
}
