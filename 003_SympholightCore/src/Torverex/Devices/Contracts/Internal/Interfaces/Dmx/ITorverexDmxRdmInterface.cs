using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dmx
{
	/// <summary>
	/// The DMX ports of one of the program's own controllers, which also carry RDM.
	/// </summary>
	public interface ITorverexDmxRdmInterface : IDmxInterface
	{
		/// <summary>
		/// The number of DMX ports patched in the show.
		/// </summary>
		int PortCount { get; }

		/// <summary>
		/// Sends an RDM message on a port and returns what the port received in answer.
		/// </summary>
		ENetLineStatus SendRdm(int port, byte[] request, out byte[] answer);
	}
}
