using System.Globalization;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A temperature with its safe range, as integers scaled by the prefix (Milli: thousandths).
	/// </summary>
	public class ENetTemperature
	{
		public int Value { get; set; }

		public int MinValue { get; set; }

		public int MaxValue { get; set; }

		public ENetPrefix Prefix { get; set; }

		public ENetUnit Unit { get; set; }

		public string GetTemperatureString(int value)
		{
			var scaled = Prefix == ENetPrefix.Milli ? value / 1000.0 : Prefix == ENetPrefix.Centi ? value / 100.0 : value;
			return scaled.ToString("0.0", CultureInfo.InvariantCulture) + (Unit == ENetUnit.Kelvin ? " K" : " °C");
		}
	}
}
