using System;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Contracts.Internal;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// What this Sympholight instance tells about itself: identity, addresses, versions, health,
	/// show, engine and network settings.
	/// </summary>
	public class ENetLocalDeviceInfoSympholight
	{
		public string Name { get; set; }
		public IPAddress IpAddress { get; set; }
		public IPAddress SubnetMask { get; set; }
		public PhysicalAddress MacAddress { get; set; }
		public VersionNo SoftwareVersion { get; set; }
		public VersionNo HardwareVersion { get; set; }
		public SympholightHardwareBase HardwareBase { get; set; }
		public ENetTemperature CoreTemperature { get; set; }
		public ENetTemperature ChassisTemperature { get; set; }
		public ENetSympholightSystemStatus SystemStatus { get; set; }
		public Guid InstanceId { get; set; }
		public ushort ConfigurationServerPort { get; set; }
		public string ShowName { get; set; }
		public DateTime ShowTimestamp { get; set; }
		public int RenderEngineFPS { get; set; }
		public bool AutoRestoreFile { get; set; }
		public bool AutomaticNodeReplacementMode { get; set; }
		public short MaximumLogFileAge { get; set; }
		public TimeZoneInfo Timezone { get; set; }
		public DateTime DateTime { get; set; }
		public NetworkPortConfiguration NetworkPort1Configuration { get; set; }
		public IPAddress NetworkPort1IpAddress { get; set; }
		public IPAddress NetworkPort1SubnetMask { get; set; }
		public IPAddress NetworkPort1Gateway { get; set; }
		public NetworkPortConfiguration NetworkPort2Configuration { get; set; }
		public IPAddress NetworkPort2IpAddress { get; set; }
		public IPAddress NetworkPort2SubnetMask { get; set; }
		public IPAddress NetworkPort2Gateway { get; set; }
		public uint PerformanceIndex { get; set; }
	}
}
