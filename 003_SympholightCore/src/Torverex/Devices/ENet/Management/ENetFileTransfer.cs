namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A file upload to an ENet device (firmware or data). A live interface creates it for its
	/// device; interfaces whose device takes no uploads create none.
	/// </summary>
	public abstract class ENetFileTransfer
	{
	}
}
