using Torverex.Devices.Contracts.Internal.Enet.Management;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs
{
	/// <summary>
	/// The file transfers to a controller entered another phase.
	/// </summary>
	public class ENetFileTransferStateEventArgs : System.EventArgs
	{
		public ENetFileTransferStateEventArgs(ENetFileTransferState currentState)
		{
			CurrentState = currentState;
		}

		public ENetFileTransferState CurrentState { get; }
	}
}
