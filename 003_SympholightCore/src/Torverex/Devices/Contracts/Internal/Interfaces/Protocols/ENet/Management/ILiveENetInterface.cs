namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// An ENet controller known by an identifier of type TIdentifier (its hardware address, or
	/// the instance id of a Sympholight).
	/// </summary>
	public interface ILiveENetInterface<out TIdentifier> : IManagedENetInterface
	{
		TIdentifier Identifier { get; }
	}
}
