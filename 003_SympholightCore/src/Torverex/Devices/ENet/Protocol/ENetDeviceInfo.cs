using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// What a device tells about itself: type, addresses, versions and name. Sent as an answer
	/// to a who-is-there request and as a periodic announcement. The first payload byte tells
	/// which of the derived infos it is.
	/// </summary>
	public class ENetDeviceInfo : ENet2Message
	{
		protected const byte KindDeviceInfo = 0;
		protected const byte KindWhoIsThere = 1;
		protected const byte KindSympholight = 2;
		protected const byte KindSympholightRenderEngine = 3;
		protected const byte KindSympl = 4;

		public ENetDeviceInfo()
		{
			MessageLayer1 = MessageLayer1ENet.Global;
			MessageLayer2 = MessageLayer2DeviceInfo.MessageLayer2_2;
		}

		public MessageLayer2DeviceInfo MessageLayer2
		{
			get => (MessageLayer2DeviceInfo) Layer2;
			set => Layer2 = (ushort) value;
		}

		public string DeviceName { get; set; } = string.Empty;

		public ENetDeviceType DeviceTypeSender { get; set; }

		public ENetDeviceGroup DeviceGroupSender { get; set; }

		public ENetRoutingMode RoutingModeSender { get; set; }

		public IpAddress AddressIpSender { get; set; }

		public IpAddress IpSubNetMaskSender { get; set; }

		public MacAddress AddressMacSender { get; set; }

		public IpAddress AddressIpConnectedTo { get; set; }

		public MacAddress AddressMacConnectedTo { get; set; }

		public ENetDeviceType DeviceTypeConnectedTo { get; set; }

		public byte DeviceGroupId { get; set; }

		public ENetPasswordType PasswordTypeAdmin { get; set; }

		public ENetPasswordType PasswordTypeUser { get; set; }

		public VersionNo VersionHardware { get; set; }

		public VersionNo VersionSoftware { get; set; }

		public VersionNo ENetVersionNo { get; set; }

		public byte[] Reserved { get; set; } = new byte[64];

		protected virtual byte Kind => KindDeviceInfo;

		internal static ENet2Message Create(MessageLayer2DeviceInfo layer2, byte kind)
		{
			switch (kind)
			{
				case KindDeviceInfo:
					return new ENetDeviceInfo();
				case KindWhoIsThere:
					return new ENetDeviceInfoWhoIsThere();
				case KindSympholight:
					return new ENetDeviceInfoSympholight();
				case KindSympholightRenderEngine:
					return new ENetDeviceInfoSympholightRenderEngine();
				case KindSympl:
					return new ENetDeviceInfoSympl();
				default:
					return null;
			}
		}

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(Kind);
			writer.WriteText(DeviceName);
			writer.Write((ushort) DeviceTypeSender);
			writer.Write((byte) DeviceGroupSender);
			writer.Write((byte) RoutingModeSender);
			writer.Write(AddressIpSender);
			writer.Write(IpSubNetMaskSender);
			writer.Write(AddressMacSender);
			writer.Write(AddressIpConnectedTo);
			writer.Write(AddressMacConnectedTo);
			writer.Write((ushort) DeviceTypeConnectedTo);
			writer.Write(DeviceGroupId);
			writer.Write((byte) PasswordTypeAdmin);
			writer.Write((byte) PasswordTypeUser);
			writer.Write(VersionHardware);
			writer.Write(VersionSoftware);
			writer.Write(ENetVersionNo);
			var reserved = new byte[64];
			System.Array.Copy(Reserved ?? reserved, reserved, System.Math.Min(64, (Reserved ?? reserved).Length));
			writer.Write(reserved);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			DeviceName            = reader.ReadText();
			DeviceTypeSender      = (ENetDeviceType) reader.ReadUInt16();
			DeviceGroupSender     = (ENetDeviceGroup) reader.ReadByte();
			RoutingModeSender     = (ENetRoutingMode) reader.ReadByte();
			AddressIpSender       = reader.ReadIpAddress();
			IpSubNetMaskSender    = reader.ReadIpAddress();
			AddressMacSender      = reader.ReadMacAddress();
			AddressIpConnectedTo  = reader.ReadIpAddress();
			AddressMacConnectedTo = reader.ReadMacAddress();
			DeviceTypeConnectedTo = (ENetDeviceType) reader.ReadUInt16();
			DeviceGroupId         = reader.ReadByte();
			PasswordTypeAdmin     = (ENetPasswordType) reader.ReadByte();
			PasswordTypeUser      = (ENetPasswordType) reader.ReadByte();
			VersionHardware       = reader.ReadVersionNo();
			VersionSoftware       = reader.ReadVersionNo();
			ENetVersionNo         = reader.ReadVersionNo();
			Reserved              = reader.ReadBytesExactly(64);
		}
	}
}
