using Torverex.Devices.Rdm.Structs;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// A status message of a device with how often the device reported it.
	/// </summary>
	public sealed class RdmStatusMessageWrapper
	{
		public RdmStatusMessageWrapper(RdmStatusMessage statusMessage)
		{
			StatusMessage = statusMessage;
		}

		public RdmStatusMessage StatusMessage { get; }

		public ulong Occurrences { get; internal set; }

		public override string ToString()
		{
			return StatusMessage.ToString();
		}
	}
}
