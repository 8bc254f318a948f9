namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// A DMX port of a controller that RDM commands can be sent on.
	/// </summary>
	public interface IRdmPort
	{
		/// <summary>
		/// Sends the command to the device, or to all devices of the port when deviceId is null.
		/// </summary>
		void Send(IRdmCommand command, IRdmDeviceId deviceId);
	}
}
