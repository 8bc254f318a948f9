using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The system device types of the DALI input devices that speak the manufacturer's own input
	/// protocol (OSM): push button, presence (PIR) and light sensor.
	/// </summary>
	public static class DaliOsmInputTypes
	{
		public static readonly SystemDeviceType DaliButton = Create(nameof(DaliButton), "DALI Push Button");

		public static readonly SystemDeviceType DaliPir = Create(nameof(DaliPir), "DALI Presence Sensor");

		public static readonly SystemDeviceType DaliLightSensor = Create(nameof(DaliLightSensor), "DALI Light Sensor");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
