namespace SympholightCore
{
    using System.Collections.Generic;
    using Torverex.Contracts.Internal.Controllers.Temperature;

    /// <summary>
    /// The second temperature of this machine (the graphics part of the processor, from
    /// lm-sensors).
    /// </summary>
    internal sealed class SecondaryTemperatureReader : ITemperatureReader
    {
        public IList<TemperatureSensorLocation> GetAvailableSensorLocations()
        {
            return !double.IsNaN(TemperatureSensors.Monitor.GetTemperature(TemperatureSensorType.Apu))
                ? new[] { TemperatureSensorLocation.Secondary }
                : new TemperatureSensorLocation[0];
        }

        public double ReadTemperature(TemperatureSensorLocation location)
        {
            return location == TemperatureSensorLocation.Secondary ? TemperatureSensors.Monitor.GetTemperature(TemperatureSensorType.Apu) : double.NaN;
        }
    }
}
