namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// The kind of DALI device an address belongs to: control gear (ballasts), input devices
	/// (polled or sending their events themselves, OSM) and displays.
	/// </summary>
	public enum DaliProtocolType
	{
		None,
		Ballast,
		Input,
		Display,
		DaliPoll,
		DaliOsm
	}
}
