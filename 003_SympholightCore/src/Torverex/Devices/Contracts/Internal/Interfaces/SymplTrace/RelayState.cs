namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
	/// <summary>
	/// The state to switch the relay of a SymplTrace controller to.
	/// </summary>
	public enum RelayState
	{
		Open,
		Close
	}
}
