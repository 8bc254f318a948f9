using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of a DALI-2 input device as a whole (DaliStdInputTypes.DaliStdInputDevice).
	/// </summary>
	public static class DaliStdInputDeviceType
	{
		/// <summary>
		/// The memory banks to write to the device, as a memory bank script.
		/// </summary>
		public static readonly AttributeDescriptor<string> AttributeMemoryBanks = new AttributeDescriptor<string>("MemoryBanks", string.Empty);
	}
}
