namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// How an absolute input instance reports: as a rotary control (a value) or as a switch.
	/// </summary>
	public enum DaliStdInputAbsoluteMode
	{
		Rotary,
		Switch
	}
}
