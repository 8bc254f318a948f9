using System.IO;
using System.Text;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The announcement of the first ENet generation: magic, device type, hardware address and a
	/// free text (the device name).
	/// </summary>
	public class ENet1Message
	{
		public uint magic;
		public uint device_type;
		public byte[] mac;

		public string Extra { get; set; }

		public byte[] ToByteArray()
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(magic);
				writer.Write(device_type);
				var address = new byte[6];
				if (mac != null)
					System.Array.Copy(mac, address, System.Math.Min(6, mac.Length));
				writer.Write(address);
				var extra = Encoding.UTF8.GetBytes(Extra ?? string.Empty);
				writer.Write((ushort) extra.Length);
				writer.Write(extra);
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
