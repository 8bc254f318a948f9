namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// Placeholders in the configured name of this instance, and the delimiter between the parts
	/// of a device's description in logs.
	/// </summary>
	public static class DeviceNameConstants
	{
		public const string UserNameVariable = "%USERNAME%";
		public const string MachineNameVariable = "%COMPUTERNAME%";
		public const string Delimiter = " | ";
	}
}
