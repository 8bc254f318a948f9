using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The system device types of the DALI-2 input devices (IEC 62386-103), one per instance type:
	/// generic, push button, absolute input, occupancy sensor and light sensor.
	/// </summary>
	public static class DaliStdInputTypes
	{
		public static readonly SystemDeviceType DaliStdInputGeneric = Create(nameof(DaliStdInputGeneric), "DALI-2 Generic Input");

		public static readonly SystemDeviceType DaliStdInputPushButton = Create(nameof(DaliStdInputPushButton), "DALI-2 Push Button");

		public static readonly SystemDeviceType DaliStdInputAbsolute = Create(nameof(DaliStdInputAbsolute), "DALI-2 Absolute Input");

		public static readonly SystemDeviceType DaliStdInputOccupancySensor = Create(nameof(DaliStdInputOccupancySensor), "DALI-2 Occupancy Sensor");

		public static readonly SystemDeviceType DaliStdInputLightSensor = Create(nameof(DaliStdInputLightSensor), "DALI-2 Light Sensor");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
