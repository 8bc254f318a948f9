namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A generic instance of a DALI-2 input device.
	/// </summary>
	public interface ILiveDaliInputGeneric : ILiveDaliInputInstance
	{
	}
}
