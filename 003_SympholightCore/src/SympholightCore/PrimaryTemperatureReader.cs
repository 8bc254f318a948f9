namespace SympholightCore
{
    using System.Collections.Generic;
    using Torverex.Contracts.Internal.Controllers.Temperature;

    /// <summary>
    /// The processor (core) temperature of this machine, from its thermal zone and lm-sensors.
    /// </summary>
    internal sealed class PrimaryTemperatureReader : ITemperatureReader
    {
        public IList<TemperatureSensorLocation> GetAvailableSensorLocations()
        {
            return !double.IsNaN(TemperatureSensors.Monitor.GetTemperature(TemperatureSensorType.Cpu))
                ? new[] { TemperatureSensorLocation.Primary }
                : new TemperatureSensorLocation[0];
        }

        public double ReadTemperature(TemperatureSensorLocation location)
        {
            return location == TemperatureSensorLocation.Primary ? TemperatureSensors.Monitor.GetTemperature(TemperatureSensorType.Cpu) : double.NaN;
        }
    }
}
