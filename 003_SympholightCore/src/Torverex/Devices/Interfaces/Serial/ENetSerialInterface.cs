using System;
using System.Net.NetworkInformation;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

namespace Torverex.Devices.Interfaces.Serial
{
	/// <summary>
	/// The serial ports of an ENet controller of the show: bytes go to the controller, and the
	/// bytes its ports receive are raised as DataReceived; it follows the remote device currently
	/// representing the controller.
	/// </summary>
	public sealed class ENetSerialInterface : ISerialInterface, IDisposable
	{
		private readonly LiveENetInterface<PhysicalAddress> _controller;
		private RemoteENetDevice _remoteDevice;

		public ENetSerialInterface(ISystemDevice device, LiveENetInterface<PhysicalAddress> controller)
		{
			Device = device;
			_controller = controller;
			_controller.IsOnlineChanged += OnControllerIsOnlineChanged;
			Attach(_controller.Device);
		}

		public ISystemDevice Device { get; }

		public ILiveDevice LiveInterface => _controller;

		public event EventHandler<SerialDataReceivedEventArgs> DataReceived;

		public void SendData(int port, byte[] data, uint parameter1, uint parameter2, uint parameter3)
		{
			var device = _controller.Device as RemoteENet2Device;
			if (device == null || !device.Available)
				return;

			device.SendMessage(new ENetSerialData { AddressMacTarget = new MacAddress(device.Mac), Port = (byte) port, Data = data }, null);
		}

		public void Dispose()
		{
			_controller.IsOnlineChanged -= OnControllerIsOnlineChanged;
			Attach(null);
		}

		private void Attach(RemoteENetDevice remoteDevice)
		{
			if (ReferenceEquals(_remoteDevice, remoteDevice))
				return;

			if (_remoteDevice != null)
				_remoteDevice.ENet2MessageReceived -= OnMessageReceived;
			_remoteDevice = remoteDevice;
			if (_remoteDevice != null)
				_remoteDevice.ENet2MessageReceived += OnMessageReceived;
		}

		private void OnControllerIsOnlineChanged(object sender, EventArgs e)
		{
			Attach(_controller.Device);
		}

		private void OnMessageReceived(object sender, ENet2MessageReceivedEventArgs e)
		{
			if (e.Message is ENetSerialData data)
				DataReceived?.Invoke(this, new SerialDataReceivedEventArgs(data.Port, data.Data));
		}
	}
}
