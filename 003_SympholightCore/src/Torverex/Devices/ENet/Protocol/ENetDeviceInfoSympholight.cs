using System;
using System.IO;
using Torverex.Contracts.Internal;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Full announcement of a Sympholight instance: identity, show, clock, engine, health and
	/// network settings.
	/// </summary>
	public class ENetDeviceInfoSympholight : ENetDeviceInfo
	{
		public Guid InstanceId { get; set; }
		public SympholightHardwareBase HardwareBase { get; set; }
		public ENetSympholightSystemStatus SystemStatus { get; set; }
		public string DeviceNameUnicode { get; set; } = string.Empty;
		public ushort WebserverPort { get; set; }
		public uint ShowSessionId { get; set; }
		public Guid ShowSaveId { get; set; }
		public ENetDateTime ShowTimestamp { get; set; }
		public string ShowName { get; set; } = string.Empty;
		public Guid ReferenceClockId { get; set; }
		public ushort MasterClockDistance { get; set; }
		public long EngineStartTime { get; set; }
		public long Position { get; set; }
		public long Clock { get; set; }
		public ENetTemperature CoreTemperature { get; set; }
		public ENetTemperature ChassisTemperature { get; set; }
		public byte EngineFps { get; set; }
		public bool AutoRestoreShow { get; set; }
		public bool AutomaticNodeReplacementMode { get; set; }
		public short MaximumLogFileAge { get; set; }
		public short TimezoneIndex { get; set; }
		public ENetDateTime DateTime { get; set; }
		public uint PerformanceIndex { get; set; }
		public NetworkPortConfiguration NetworkPort1Configuration { get; set; }
		public IpAddress NetworkPort1IpAddress { get; set; }
		public IpAddress NetworkPort1SubnetMask { get; set; }
		public IpAddress NetworkPort1Gateway { get; set; }
		public NetworkPortConfiguration NetworkPort2Configuration { get; set; }
		public IpAddress NetworkPort2IpAddress { get; set; }
		public IpAddress NetworkPort2SubnetMask { get; set; }
		public IpAddress NetworkPort2Gateway { get; set; }
		public bool BackupEnabled { get; set; }
		public IpAddress BackupPartnerAddress { get; set; }
		public int ControllersInShow { get; set; }
		public int ConnectedControllers { get; set; }
		public bool IsMuted { get; set; }

		protected override byte Kind => KindSympholight;

		protected override void WritePayload(BinaryWriter writer)
		{
			base.WritePayload(writer);
			writer.Write(InstanceId);
			writer.Write((int) HardwareBase);
			writer.Write((byte) SystemStatus);
			writer.WriteText(DeviceNameUnicode);
			writer.Write(WebserverPort);
			writer.Write(ShowSessionId);
			writer.Write(ShowSaveId);
			writer.Write(ShowTimestamp);
			writer.WriteText(ShowName);
			writer.Write(ReferenceClockId);
			writer.Write(MasterClockDistance);
			writer.Write(EngineStartTime);
			writer.Write(Position);
			writer.Write(Clock);
			writer.Write(CoreTemperature);
			writer.Write(ChassisTemperature);
			writer.Write(EngineFps);
			writer.Write(AutoRestoreShow);
			writer.Write(AutomaticNodeReplacementMode);
			writer.Write(MaximumLogFileAge);
			writer.Write(TimezoneIndex);
			writer.Write(DateTime);
			writer.Write(PerformanceIndex);
			writer.Write((byte) NetworkPort1Configuration);
			writer.Write(NetworkPort1IpAddress);
			writer.Write(NetworkPort1SubnetMask);
			writer.Write(NetworkPort1Gateway);
			writer.Write((byte) NetworkPort2Configuration);
			writer.Write(NetworkPort2IpAddress);
			writer.Write(NetworkPort2SubnetMask);
			writer.Write(NetworkPort2Gateway);
			writer.Write(BackupEnabled);
			writer.Write(BackupPartnerAddress);
			writer.Write(ControllersInShow);
			writer.Write(ConnectedControllers);
			writer.Write(IsMuted);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			base.ReadPayload(reader);
			InstanceId                   = reader.ReadGuid();
			HardwareBase                 = (SympholightHardwareBase) reader.ReadInt32();
			SystemStatus                 = (ENetSympholightSystemStatus) reader.ReadByte();
			DeviceNameUnicode            = reader.ReadText();
			WebserverPort                = reader.ReadUInt16();
			ShowSessionId                = reader.ReadUInt32();
			ShowSaveId                   = reader.ReadGuid();
			ShowTimestamp                = reader.ReadENetDateTime();
			ShowName                     = reader.ReadText();
			ReferenceClockId             = reader.ReadGuid();
			MasterClockDistance          = reader.ReadUInt16();
			EngineStartTime              = reader.ReadInt64();
			Position                     = reader.ReadInt64();
			Clock                        = reader.ReadInt64();
			CoreTemperature              = reader.ReadENetTemperature();
			ChassisTemperature           = reader.ReadENetTemperature();
			EngineFps                    = reader.ReadByte();
			AutoRestoreShow              = reader.ReadBoolean();
			AutomaticNodeReplacementMode = reader.ReadBoolean();
			MaximumLogFileAge            = reader.ReadInt16();
			TimezoneIndex                = reader.ReadInt16();
			DateTime                     = reader.ReadENetDateTime();
			PerformanceIndex             = reader.ReadUInt32();
			NetworkPort1Configuration    = (NetworkPortConfiguration) reader.ReadByte();
			NetworkPort1IpAddress        = reader.ReadIpAddress();
			NetworkPort1SubnetMask       = reader.ReadIpAddress();
			NetworkPort1Gateway          = reader.ReadIpAddress();
			NetworkPort2Configuration    = (NetworkPortConfiguration) reader.ReadByte();
			NetworkPort2IpAddress        = reader.ReadIpAddress();
			NetworkPort2SubnetMask       = reader.ReadIpAddress();
			NetworkPort2Gateway          = reader.ReadIpAddress();
			BackupEnabled                = reader.ReadBoolean();
			BackupPartnerAddress         = reader.ReadIpAddress();
			ControllersInShow            = reader.ReadInt32();
			ConnectedControllers         = reader.ReadInt32();
			IsMuted                      = reader.ReadBoolean();
		}
	}
}
