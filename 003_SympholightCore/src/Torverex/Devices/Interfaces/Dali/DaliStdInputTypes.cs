using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The system device types of the DALI-2 input devices (IEC 62386-103), one per instance type:
	/// generic, push button, absolute input, occupancy sensor and light sensor.
	/// </summary>
	public static class DaliStdInputTypes
	{
		/// <summary>
		/// The DALI-2 input device as a whole, the parent of its instances.
		/// </summary>
		public static readonly SystemDeviceType DaliStdInputDevice = Create(nameof(DaliStdInputDevice), "DALI-2 Input Device");

		public static readonly SystemDeviceType DaliStdInputGeneric = Create(nameof(DaliStdInputGeneric), "DALI-2 Generic Input");

		public static readonly SystemDeviceType DaliStdInputPushButton = Create(nameof(DaliStdInputPushButton), "DALI-2 Push Button");

		public static readonly SystemDeviceType DaliStdInputAbsolute = Create(nameof(DaliStdInputAbsolute), "DALI-2 Absolute Input");

		public static readonly SystemDeviceType DaliStdInputOccupancySensor = Create(nameof(DaliStdInputOccupancySensor), "DALI-2 Occupancy Sensor");

		public static readonly SystemDeviceType DaliStdInputLightSensor = Create(nameof(DaliStdInputLightSensor), "DALI-2 Light Sensor");

		/// <summary>
		/// The device is a DALI-2 input device or one of its instances.
		/// </summary>
		public static bool IsDaliStdInputDevice(ISystemDevice systemDevice)
		{
			var type = systemDevice?.Type;
			return type == DaliStdInputDevice || type == DaliStdInputGeneric || type == DaliStdInputPushButton || type == DaliStdInputAbsolute ||
			       type == DaliStdInputOccupancySensor || type == DaliStdInputLightSensor;
		}

		public static bool IsDaliStdInputDeviceDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputDevice;

		public static bool IsDaliStdInputGenericDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputGeneric;

		public static bool IsDaliStdInputLightSensorDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputLightSensor;

		public static bool IsDaliStdInputOccupancySensorDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputOccupancySensor;

		public static bool IsDaliStdInputPushButtonDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputPushButton;

		public static bool IsDaliStdInputAbsoluteDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type) => type == DaliStdInputAbsolute;

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			// The device is on its line through its DALI input, whose DeviceAddress says where it answers.
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false,
				new object[] { new Torverex.Devices.Configuration.Descriptors.BusInterfaceDescriptor("DALI", Topology.DaliLineInputBusInterface.Type) }, null);
		}
	}
}
