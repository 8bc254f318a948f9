namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// Follows the controllers the ENet manager finds and loses, for the device manager; it
	/// observes from its creation on.
	/// </summary>
	public interface IENetManagerObserver
	{
	}
}
