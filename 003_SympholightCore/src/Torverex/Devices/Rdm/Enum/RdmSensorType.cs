namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// What an RDM sensor supports, as the recorded value support byte of its SENSOR_DEFINITION
	/// (ANSI E1.20) that the run-time model keeps as the sensor's SensorType.
	/// </summary>
	[System.Flags]
	public enum RdmSensorType : byte
	{
		/// <summary>The sensor keeps a recorded value (RECORD_SENSORS).</summary>
		RecordEvents = 0x01
	}
}
