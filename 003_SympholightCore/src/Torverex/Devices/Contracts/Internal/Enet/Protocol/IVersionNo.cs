namespace Torverex.Devices.Contracts.Internal.Enet.Protocol
{
	/// <summary>
	/// A version of a device's hardware, software or protocol.
	/// </summary>
	public interface IVersionNo
	{
		byte Major { get; }

		byte Minor { get; }

		ushort Build { get; }

		/// <summary>
		/// Orders versions by major, minor and build number; a null version comes first.
		/// </summary>
		int CompareTo(IVersionNo other);
	}
}
