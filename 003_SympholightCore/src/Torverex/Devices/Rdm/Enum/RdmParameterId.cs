namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// The RDM parameter IDs (PIDs, ANSI E1.20) the program asks for.
	/// </summary>
	public enum RdmParameterId : ushort
	{
		DiscUniqueBranch = 0x0001,
		DiscMute = 0x0002,
		DiscUnMute = 0x0003,
		CommsStatus = 0x0015,
		StatusMessages = 0x0030,
		DeviceInfo = 0x0060,
		ManufacturerLabel = 0x0081,
		DeviceLabel = 0x0082,
		DmxStartAddress = 0x00F0,
		SensorDefinition = 0x0200,
		SensorValue = 0x0201,
		RecordSensors = 0x0202,
		IdentifyDevice = 0x1000,
		ResetDevice = 0x1001,
		PerformSelfTest = 0x1020,
		CapturePreset = 0x1030,
		PresetPlayback = 0x1031,

		/// <summary>ANSI E1.37-1.</summary>
		LockState = 0x0641,
		LockStateDescription = 0x0642
	}
}
