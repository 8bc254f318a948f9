using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The device info of a controller of the Sympl family: that of an ENet2 controller and the
	/// hardware type that tells its model (its wire form is this tree's own).
	/// </summary>
	public class ENetDeviceInfoSympl : ENetDeviceInfo
	{
		public ushort HardwareType { get; set; }

		protected override byte Kind => KindSympl;

		protected override void WritePayload(BinaryWriter writer)
		{
			base.WritePayload(writer);
			writer.Write(HardwareType);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			base.ReadPayload(reader);
			HardwareType = reader.ReadUInt16();
		}
	}
}
