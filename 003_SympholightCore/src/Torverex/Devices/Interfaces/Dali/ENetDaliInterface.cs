using System;
using System.Net.NetworkInformation;
using Torverex.Contracts.Internal.Devices;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The DALI lines of an ENet controller of the show: forward frames go to the controller,
	/// which answers each with what its line received. One frame at a time. The 24-bit frames
	/// input devices send on a line come from the controller unasked.
	/// </summary>
	public sealed class ENetDaliInterface : IDaliInterface
	{
		private const byte EventFrameBitCount = 24;

		/// <summary>
		/// How long the controller may take to answer (a backward frame comes within 22 ms of the
		/// line; the rest is the network).
		/// </summary>
		private const int TimeoutMilliseconds = 1000;

		private readonly LiveENetInterface<PhysicalAddress> _controller;
		private readonly object _sync = new object();
		private RemoteENetDevice _remoteDevice;

		public ENetDaliInterface(ISystemDevice device, LiveENetInterface<PhysicalAddress> controller)
		{
			Device = device;
			_controller = controller;
			_controller.IsOnlineChanged += (sender, e) => Attach(_controller.Device);
			Attach(_controller.Device);
		}

		public event EventHandler<IDaliCommandFrame> DaliFrameReceived;

		public ISystemDevice Device { get; }

		public ILiveDevice LiveInterface => _controller;

		public void SendDaliCommandFrame(IDaliCommandFrame frame)
		{
			QueryDaliCommandFrame(frame, out _);
		}

		public ENetLineStatus QueryDaliCommandFrame(IDaliCommandFrame frame, out byte answer)
		{
			answer = 0;
			var device = _controller.Device as RemoteENet2Device;
			if (device == null || !device.Available)
				return ENetLineStatus.NoAnswer;

			var line = (frame as DaliInterfaceCommandFrame)?.LineNo ?? 0;
			var message = new ENetDaliFrame
			{
				AddressMacTarget = new MacAddress(device.Mac),
				Line = line,
				BitCount = frame.BitCount,
				SendTwice = frame.SendTwice,
				Priority = (byte) frame.CommandPriority,
				Data = frame.Data
			};
			lock (_sync)
			{
				var response = ENetLineRequest.Send<ENetDaliFrame>(device, message, m => m.Line == line && m.BitCount != EventFrameBitCount, TimeoutMilliseconds);
				if (response == null)
					return ENetLineStatus.NoAnswer;

				if (response.Status == ENetLineStatus.Answer && response.Data.Length > 0)
					answer = response.Data[0];
				return response.Status;
			}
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

		private void OnMessageReceived(object sender, ENet2MessageReceivedEventArgs e)
		{
			if (!(e.Message is ENetDaliFrame frame) || frame.BitCount != EventFrameBitCount || frame.Data.Length < 3)
				return;

			DaliFrameReceived?.Invoke(this, DaliInterfaceCommandFrame.CreateToControllerFrame(frame.Line, frame.Data[0], frame.Data[1], frame.Data[2],
				EventFrameBitCount, false, frame.Priority));
		}
	}
}
