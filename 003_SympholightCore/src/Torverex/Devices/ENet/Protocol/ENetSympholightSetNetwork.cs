using System.IO;
using Torverex.Contracts.Internal;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Sets the settings of both network ports of the addressed instance (DHCP or static, address,
	/// mask, gateway).
	/// </summary>
	public class ENetSympholightSetNetwork : ENetSympholightCommand
	{
		public ENetSympholightSetNetwork()
			: base(MessageLayer2Sympholight.SympholightSetNetworkCommand)
		{
		}

		public NetworkPortConfiguration NetworkPort1Configuration { get; set; }

		public IpAddress NetworkPort1IpAddress { get; set; }

		public IpAddress NetworkPort1SubnetMask { get; set; }

		public IpAddress NetworkPort1Gateway { get; set; }

		public NetworkPortConfiguration NetworkPort2Configuration { get; set; }

		public IpAddress NetworkPort2IpAddress { get; set; }

		public IpAddress NetworkPort2SubnetMask { get; set; }

		public IpAddress NetworkPort2Gateway { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write((byte) NetworkPort1Configuration);
			writer.Write(NetworkPort1IpAddress);
			writer.Write(NetworkPort1SubnetMask);
			writer.Write(NetworkPort1Gateway);
			writer.Write((byte) NetworkPort2Configuration);
			writer.Write(NetworkPort2IpAddress);
			writer.Write(NetworkPort2SubnetMask);
			writer.Write(NetworkPort2Gateway);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			NetworkPort1Configuration = (NetworkPortConfiguration) reader.ReadByte();
			NetworkPort1IpAddress     = reader.ReadIpAddress();
			NetworkPort1SubnetMask    = reader.ReadIpAddress();
			NetworkPort1Gateway       = reader.ReadIpAddress();
			NetworkPort2Configuration = (NetworkPortConfiguration) reader.ReadByte();
			NetworkPort2IpAddress     = reader.ReadIpAddress();
			NetworkPort2SubnetMask    = reader.ReadIpAddress();
			NetworkPort2Gateway       = reader.ReadIpAddress();
		}
	}
}
