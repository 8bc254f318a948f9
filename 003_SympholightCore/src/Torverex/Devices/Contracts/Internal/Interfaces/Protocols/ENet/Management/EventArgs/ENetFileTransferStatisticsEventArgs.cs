using System;
using Torverex.Devices.Contracts.Internal.Enet.Management;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs
{
	/// <summary>
	/// Progress of the file transfer running to a controller: the file, the bytes sent of the
	/// bytes to send and the time the transfer has taken so far.
	/// </summary>
	public class ENetFileTransferStatisticsEventArgs : System.EventArgs
	{
		public ENetFileTransferStatisticsEventArgs(ENetFileTransferState currentState, string displayName, long bytesTransferred, long bytesTotal, TimeSpan totalTransferTime)
		{
			CurrentState = currentState;
			DisplayName = displayName;
			BytesTransferred = bytesTransferred;
			BytesTotal = bytesTotal;
			TotalTransferTime = totalTransferTime;
		}

		public ENetFileTransferState CurrentState { get; }

		public string DisplayName { get; }

		public long BytesTransferred { get; }

		public long BytesTotal { get; }

		public TimeSpan TotalTransferTime { get; }
	}
}
