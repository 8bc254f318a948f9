using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Builds the ENet2 messages this program sends, filled from the local and remote device.
	/// </summary>
	public static class ENet2MessageCreator
	{
		public static ENetDeviceInfoWhoIsThere CreateENetDeviceInfoWhoIsThere(LocalENet2Device localDevice, string deviceName, ENetRoutingMode routingMode,
			ENetPasswordType passwordTypeAdmin, ENetPasswordType passwordTypeUser, ENetDeviceGroup deviceGroup, ENetDeviceType requestedDeviceType,
			ENetNetworkArea networkArea, byte hopCount)
		{
			return new ENetDeviceInfoWhoIsThere
			{
				DeviceName          = deviceName,
				DeviceTypeSender    = localDevice.DeviceType,
				DeviceGroupSender   = deviceGroup,
				RoutingModeSender   = routingMode,
				AddressIpSender     = new IpAddress(localDevice.Port.IpAddress),
				IpSubNetMaskSender  = new IpAddress(localDevice.Port.SubnetMask),
				AddressMacSender    = new MacAddress(localDevice.Port.PhysicalAddress),
				PasswordTypeAdmin   = passwordTypeAdmin,
				PasswordTypeUser    = passwordTypeUser,
				VersionHardware     = localDevice.HardwareVersion,
				VersionSoftware     = localDevice.SoftwareVersion,
				RequestedDeviceType = requestedDeviceType,
				NetworkArea         = networkArea,
				HopCount            = hopCount
			};
		}

		public static ENetConnectionSelect CreateENetConnectionSelect(LocalENet2Device localDevice)
		{
			return new ENetConnectionSelect
			{
				AddressMacSender = new MacAddress(localDevice.Port.PhysicalAddress),
				DeviceTypeSender = localDevice.DeviceType
			};
		}

		public static ENetConnectionBlink CreateENetConnectionBlink(LocalENet2Device localDevice, RemoteENetDevice remoteDevice, ushort duration, ushort onTime, ushort offTime)
		{
			return new ENetConnectionBlink
			{
				AddressMacTarget = new MacAddress(remoteDevice.Mac),
				Duration         = duration,
				OnTime           = onTime,
				OffTime          = offTime
			};
		}

		public static ENetDeviceCommand CreateENetDeviceReset(RemoteENetDevice remoteDevice)
		{
			return new ENetDeviceCommand(ENetDeviceCommand.ResetLayer2) { AddressMacTarget = new MacAddress(remoteDevice.Mac) };
		}

		public static ENetDeviceCommand CreateENetDeviceSetRunlevel(RemoteENetDevice remoteDevice, ENetRunlevel runlevel)
		{
			return new ENetDeviceCommand(ENetDeviceCommand.SetRunlevelLayer2) { AddressMacTarget = new MacAddress(remoteDevice.Mac), Runlevel = runlevel };
		}

		public static ENetDmxData CreateENetDmxData(RemoteENetDevice remoteDevice, int port, byte startByte, byte[] data, uint frameId)
		{
			return new ENetDmxData
			{
				AddressMacTarget = new MacAddress(remoteDevice.Mac),
				Port             = (byte) port,
				StartByte        = startByte,
				FrameId          = frameId,
				Data             = data
			};
		}
	}
}
