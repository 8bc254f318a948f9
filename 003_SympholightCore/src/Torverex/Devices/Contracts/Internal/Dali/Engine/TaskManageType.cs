namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// The task a DALI line engine is set to: none (External, the line only carries commands),
	/// query the devices present (scan), address devices, or stop the running task.
	/// </summary>
	public enum TaskManageType
	{
		External,
		Query,
		ScanAndDeleteMultipleAddressed,
		AddressAll,
		AddressUnaddressed,
		Stop
	}
}
