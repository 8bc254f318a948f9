namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// An input device found on a DALI line, or one instance of it (its address tells which).
	/// </summary>
	public interface ILiveDaliInput : ILiveDaliDevice
	{
	}
}
