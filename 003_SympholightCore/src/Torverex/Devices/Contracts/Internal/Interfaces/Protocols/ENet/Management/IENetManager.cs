namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// Finds the ENet controllers on the network adapters of this machine.
	/// </summary>
	public interface IENetManager
	{
		/// <summary>
		/// Addresses of this machine on which no ENet port is opened.
		/// </summary>
		string[] InterfaceFilter { get; set; }

		void Enable();

		void Disable();
	}
}
