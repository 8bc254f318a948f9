using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Dali
{
	/// <summary>
	/// The values a DALI group starts with when its addressing is complete: the reference ballast's
	/// dimming curve, the target arc value (percent), hue and saturation, and the colour temperature
	/// with its limits (kelvin).
	/// </summary>
	public sealed class DaliInitialGroupValues
	{
		public DaliInitialGroupValues(DaliBallastDimmingCurveType dimmingCurve, double arcValue, double hue, double saturation,
			ushort colorTemperature, ushort colorTemperatureMin, ushort colorTemperatureMax)
		{
			DimmingCurve = dimmingCurve;
			ArcValue = arcValue;
			Hue = hue;
			Saturation = saturation;
			ColorTemperature = colorTemperature;
			ColorTemperatureMin = colorTemperatureMin;
			ColorTemperatureMax = colorTemperatureMax;
		}

		public DaliBallastDimmingCurveType DimmingCurve { get; }

		public double ArcValue { get; }

		public double Hue { get; }

		public double Saturation { get; }

		public ushort ColorTemperature { get; }

		public ushort ColorTemperatureMin { get; }

		public ushort ColorTemperatureMax { get; }
	}
}
