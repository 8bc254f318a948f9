namespace Torverex.Devices.Contracts.Internal.Enet.Management
{
	/// <summary>
	/// Phase of the file transfers to an ENet controller: the phases before an upload runs.
	/// </summary>
	public enum ENetFileTransferState
	{
		FileTransferWaiting,
		FileTransferSetRunlevel,
		FileTransferDelayUploadStart
	}
}
