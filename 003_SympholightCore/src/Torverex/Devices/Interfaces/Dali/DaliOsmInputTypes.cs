using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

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

		/// <summary>
		/// The input takes its settings from the line when it is connected (plug and play).
		/// </summary>
		public static readonly AttributeDescriptor<bool> AttributeInpIsPlugAndPlay = new AttributeDescriptor<bool>("InpIsPlugAndPlay", true);

		/// <summary>
		/// The events a push button sends, and whether it works as a switch.
		/// </summary>
		public static readonly AttributeDescriptor<bool> AttributeBtnShortPress = new AttributeDescriptor<bool>("BtnShortPress", true);

		public static readonly AttributeDescriptor<bool> AttributeBtnLongPress = new AttributeDescriptor<bool>("BtnLongPress", true);

		public static readonly AttributeDescriptor<bool> AttributeBtnDoublePress = new AttributeDescriptor<bool>("BtnDoublePress", false);

		public static readonly AttributeDescriptor<bool> AttributeBtnSwitch = new AttributeDescriptor<bool>("BtnSwitch", false);

		/// <summary>
		/// The shortest and longest time (seconds) a presence sensor blocks after an event.
		/// </summary>
		public static readonly AttributeDescriptor<int> AttributePirBlockTimeMin = new AttributeDescriptor<int>("PirBlockTimeMin", 1);

		public static readonly AttributeDescriptor<int> AttributePirBlockTimeMax = new AttributeDescriptor<int>("PirBlockTimeMax", 60);

		/// <summary>
		/// The range (lux) of a light sensor, the change it reports (delta), the times between its
		/// reports (seconds) and whether it reports at high resolution.
		/// </summary>
		public static readonly AttributeDescriptor<int> AttributeLsLuxMin = new AttributeDescriptor<int>("LsLuxMin", 0);

		public static readonly AttributeDescriptor<int> AttributeLsLuxMax = new AttributeDescriptor<int>("LsLuxMax", 1000);

		public static readonly AttributeDescriptor<int> AttributeLsDelta = new AttributeDescriptor<int>("LsDelta", 5);

		public static readonly AttributeDescriptor<double> AttributeLsSendTimeMin = new AttributeDescriptor<double>("LsSendTimeMin", 1.0);

		public static readonly AttributeDescriptor<int> AttributeLsSendTimeMax = new AttributeDescriptor<int>("LsSendTimeMax", 60);

		public static readonly AttributeDescriptor<bool> AttributeLsHighResolution = new AttributeDescriptor<bool>("LsHighResolution", false);

		/// <summary>
		/// An input device on the line whose answers are not valid for any input type.
		/// </summary>
		public static readonly SystemDeviceType DaliInvalidInput = Create(nameof(DaliInvalidInput), "DALI Invalid Input");

		public static bool IsDaliOsmInputDeviceType(ISystemDeviceType type)
		{
			return type == DaliButton || type == DaliPir || type == DaliLightSensor || type == DaliInvalidInput;
		}

		public static bool IsDaliOsmInputButtonDeviceType(ISystemDeviceType type) => type == DaliButton;

		public static bool IsDaliOsmInputLightSensorDeviceType(ISystemDeviceType type) => type == DaliLightSensor;

		public static bool IsDaliOsmInputPirDeviceType(ISystemDeviceType type) => type == DaliPir;

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			// The device is on its line through its DALI input, whose DeviceAddress says where it answers.
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false,
				new object[] { new Torverex.Devices.Configuration.Descriptors.BusInterfaceDescriptor("DALI", Topology.DaliLineInputBusInterface.Type) }, null);
		}
	}
}
