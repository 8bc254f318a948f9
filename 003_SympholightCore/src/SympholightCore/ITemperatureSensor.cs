namespace SympholightCore
{
    using System.Collections.Generic;

    /// <summary>
    /// A source of temperature readings of this machine (kernel thermal zones, lm-sensors).
    /// </summary>
    internal interface ITemperatureSensor
    {
        IList<TemperatureSensorType> GetSensorTypes();

        /// <summary>
        /// The reading in degrees Celsius, NaN when there is none.
        /// </summary>
        double GetTemperature(TemperatureSensorType type);
    }
}
