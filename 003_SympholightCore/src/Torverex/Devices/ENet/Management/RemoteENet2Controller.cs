using System.Net;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// An ENet2 controller: known by hardware address and type, kept up to date by its device
	/// infos; it can be made to blink. The older controllers (RemoteENet2DeviceLegacy) and those
	/// of the Sympl family (RemoteENet2DeviceSympl) are such controllers, and the device layer
	/// tells them apart by their class.
	/// </summary>
	public abstract class RemoteENet2Controller : RemoteENet2Device
	{
		private readonly ENet2DeviceConfigurationLegacy _configuration;
		private bool _notificationEnabled;

		protected RemoteENet2Controller(LocalENet2Device localDevice, ENetDeviceInfo deviceInfo, ENet2DeviceConfigurationLegacy configuration)
			: base(localDevice, deviceInfo, configuration, 5)
		{
			_configuration = configuration;
			configuration.Controller = this;
		}

		public override bool IsTargetOf(ENetDeviceInfo message)
		{
			return message.AddressMacSender.PhysicalAddress.Equals(Mac) && message.DeviceTypeSender == DeviceType;
		}

		public override void HandleENet2Message(IENet2Message msg)
		{
			if (msg is ENetDeviceInfo deviceInfo)
			{
				var oldConnectedTo = _configuration.GetPropertyValue(ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty);
				_receiverEndPoint = new IPEndPoint(deviceInfo.AddressIpSender.ManagedAddress, deviceInfo.AnswerToSocketPort == 0 ? ENetPort.UdpPort : deviceInfo.AnswerToSocketPort);
				Name      = deviceInfo.DeviceName;
				IpAddress = deviceInfo.AddressIpSender.ManagedAddress;
				_configuration.UpdateFromDeviceInfoMessage(deviceInfo);
				var newConnectedTo = deviceInfo.AddressIpConnectedTo.ManagedAddress;
				if (!Equals(oldConnectedTo, newConnectedTo))
					FireDeviceConnectedToChanged(new ENetDeviceConnectedToChangedEventArgs(oldConnectedTo, newConnectedTo, Mac));
				ResetKeepAlive();
			}
			else if (msg is ENetConnectionSelect)
			{
				FireNotificationButtonPressed();
			}

			FireENet2MessageReceived(msg);
		}

		public override void SetEnableDeviceNotification(bool enable)
		{
			if (_notificationEnabled == enable)
				return;

			_notificationEnabled = enable;
			SendMessage(ENet2MessageCreator.CreateENetConnectionBlink(DiscoveryDevice, this, enable ? ushort.MaxValue : (ushort) 0, 100, 500), null);
		}

		/// <summary>
		/// Asks the controller to reset itself.
		/// </summary>
		public override bool ResetDevice()
		{
			if (!Available || !CanUseIp)
				return false;

			SendMessage(ENet2MessageCreator.CreateENetDeviceReset(this), null);
			return true;
		}

		public override bool SetRunlevel(ENetRunlevel runlevel)
		{
			if (!Available || !CanUseIp)
				return false;

			SendMessage(ENet2MessageCreator.CreateENetDeviceSetRunlevel(this, runlevel), null);
			return true;
		}

		protected override void Disconnect()
		{
			if (_notificationEnabled)
				SetEnableDeviceNotification(false);
		}
	}
}
