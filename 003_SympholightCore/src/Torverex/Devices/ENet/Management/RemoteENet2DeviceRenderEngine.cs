using System;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// A render engine working for Sympholight instances, known by its instance id and kept up
	/// to date by its announcements.
	/// </summary>
	public class RemoteENet2DeviceRenderEngine : RemoteENet2Device
	{
		public RemoteENet2DeviceRenderEngine(LocalENet2Device localDevice, ENetDeviceInfoSympholightRenderEngine deviceInfo, int keepAliveTimeout)
			: base(localDevice, deviceInfo, new ENet2DeviceConfigurationLegacy(deviceInfo, new StringPropertyDescriptor("Name", PropertyAccess.Read, true, "{0}", string.Empty, 64)), keepAliveTimeout)
		{
			InstanceId = deviceInfo.InstanceId;
			Name       = deviceInfo.DeviceNameUnicode;
		}

		public Guid InstanceId { get; }

		public override bool IsTargetOf(ENetDeviceInfo message)
		{
			return message is ENetDeviceInfoSympholightRenderEngine renderEngine && renderEngine.InstanceId == InstanceId;
		}

		public override void HandleENet2Message(IENet2Message msg)
		{
			if (msg is ENetDeviceInfoSympholightRenderEngine deviceInfo)
			{
				Name      = deviceInfo.DeviceNameUnicode;
				IpAddress = deviceInfo.AddressIpSender.ManagedAddress;
				ResetKeepAlive();
			}

			FireENet2MessageReceived(msg);
		}

		protected override void Disconnect()
		{
		}
	}
}
