using System;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// The local device info under the names of the ENet node (NodeName, NodeMinTemp, ...); each
	/// of them stands for a value of <see cref="ENetLocalDeviceInfoSympholight"/>.
	/// </summary>
	public class LocalDeviceConfiguration : ENetLocalDeviceInfoSympholight
	{
		public string NodeName { get => Name; set => Name = value; }
		public ENetTemperature NodeMinTemp { get => CoreTemperature; set => CoreTemperature = value; }
		public ENetTemperature NodeMinISR { get => ChassisTemperature; set => ChassisTemperature = value; }
		public ENetSympholightSystemStatus NodeSystemStatus { get => SystemStatus; set => SystemStatus = value; }
		public DateTime NodeSystemTime { get => DateTime; set => DateTime = value; }
		public PhysicalAddress NodeMacAddress { get => MacAddress; set => MacAddress = value; }
		public TimeZoneInfo SystemTimeZone { get => Timezone; set => Timezone = value; }
		public bool AutoRestore { get => AutoRestoreFile; set => AutoRestoreFile = value; }
		public bool AutoReplace { get => AutomaticNodeReplacementMode; set => AutomaticNodeReplacementMode = value; }
		public byte EngineFps { get => (byte) RenderEngineFPS; set => RenderEngineFPS = value; }
		public short MaxLogFileAge { get => MaximumLogFileAge; set => MaximumLogFileAge = value; }
		public ushort WebserverPort { get => ConfigurationServerPort; set => ConfigurationServerPort = value; }
		public IPAddress NetworkPort1IP { get => NetworkPort1IpAddress; set => NetworkPort1IpAddress = value; }
		public IPAddress NetworkPort1Mask { get => NetworkPort1SubnetMask; set => NetworkPort1SubnetMask = value; }
		public IPAddress NetworkPort2IP { get => NetworkPort2IpAddress; set => NetworkPort2IpAddress = value; }
		public IPAddress NetworkPort2Mask { get => NetworkPort2SubnetMask; set => NetworkPort2SubnetMask = value; }
	}
}
