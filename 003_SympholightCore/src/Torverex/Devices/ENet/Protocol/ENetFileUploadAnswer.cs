using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A device's answer to a part of a file upload (ENetFileUpload): its header repeats the
	/// part's sequence, index and count; it has no payload.
	/// </summary>
	public class ENetFileUploadAnswer : ENet2Message
	{
		internal const ushort Layer2Value = 4;

		public ENetFileUploadAnswer()
		{
			MessageLayer1 = MessageLayer1ENet.Device;
			Layer2        = Layer2Value;
		}

		protected override void WritePayload(BinaryWriter writer)
		{
		}

		protected override void ReadPayload(BinaryReader reader)
		{
		}
	}
}
