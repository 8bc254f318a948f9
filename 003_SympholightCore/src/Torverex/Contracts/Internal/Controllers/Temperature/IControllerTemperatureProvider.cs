using System;

namespace Torverex.Contracts.Internal.Controllers.Temperature
{
	/// <summary>
	/// The temperatures of the controller this program runs on, and their safe ranges.
	/// </summary>
	public interface IControllerTemperatureProvider : IDisposable
	{
		/// <summary>
		/// The safe range (minimum, maximum in degrees Celsius) of a sensor on that hardware, or
		/// null when none is known.
		/// </summary>
		Tuple<double, double> GetTemperatureRange(SympholightHardwareBase targetDevice, TemperatureSensorLocation location);

		/// <summary>
		/// The highest reading of the sensors at the location, NaN without one.
		/// </summary>
		double GetMaximumTemperature(TemperatureSensorLocation location);

		void RegisterTemperatureReader(ITemperatureReader reader);
	}
}
