using System.Collections.Generic;

namespace Torverex.Contracts.Internal.Controllers.Temperature
{
	/// <summary>
	/// Reads the temperature sensors of some locations of the controller.
	/// </summary>
	public interface ITemperatureReader
	{
		IList<TemperatureSensorLocation> GetAvailableSensorLocations();

		/// <summary>
		/// The temperature in degrees Celsius, NaN when it cannot be read.
		/// </summary>
		double ReadTemperature(TemperatureSensorLocation location);
	}
}
