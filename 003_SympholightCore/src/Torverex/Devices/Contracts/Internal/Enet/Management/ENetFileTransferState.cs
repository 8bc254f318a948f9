namespace Torverex.Devices.Contracts.Internal.Enet.Management
{
	/// <summary>
	/// Phase of the file transfers to an ENet controller: the phases before an upload runs, and
	/// the upload running (FileTransferRunning, this tree's own: the uploads here have no phase before).
	/// </summary>
	public enum ENetFileTransferState
	{
		FileTransferWaiting,
		FileTransferSetRunlevel,
		FileTransferDelayUploadStart,
		FileTransferRunning
	}
}
