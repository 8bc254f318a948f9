namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A DALI input device as a whole (instance 255), with the values read from its memory.
	/// </summary>
	public interface ILiveDaliInputDevice : ILiveDaliInput
	{
		string MemoryBanks { get; }

		/// <summary>
		/// The device's global trade item number (GTIN), from memory bank 0.
		/// </summary>
		ulong Gtin { get; }

		void SetValueMemoryBanks(string memoryBanks);

		void SetValueGtin(ulong gtin);
	}
}
