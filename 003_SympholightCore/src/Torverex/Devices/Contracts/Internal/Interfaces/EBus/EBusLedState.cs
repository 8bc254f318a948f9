namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// State of one LED of an eBus endpoint (a Glasstouch panel); the last LED of the set stands
	/// for the beeper.
	/// </summary>
	public enum EBusLedState
	{
		Off = 0,
		On = 1
	}
}
