namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// The RDM device (and sub-device) a command is for.
	/// </summary>
	public interface IRdmDeviceId
	{
		ushort ManufacturerId { get; }

		uint DeviceId { get; }

		ushort SubDeviceIndex { get; }
	}
}
