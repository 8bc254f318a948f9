using System;
using System.Linq;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.DistributedData;
using Torverex.Fundamentals;

namespace Torverex.Devices.Interfaces.Dmx
{
	/// <summary>
	/// The DMX ports of an ENet controller of the show. The DMX frames the controller sends in
	/// are raised as DmxDataReceived and handed to the DMX input receiver under the universe
	/// patched to the port; it follows the remote device currently representing the controller.
	/// </summary>
	public sealed unsafe partial class ENetDmxInterface : ITorverexDmxRdmInterface, IDisposable
	{
		private readonly LiveENet2InterfaceLegacy _controller;
		private readonly IDistributedObjectListProperty<int> _universes;
		private readonly IDmxInReceiver _dmxInReceiver;
		private RemoteENetDevice _remoteDevice;

		public ENetDmxInterface(ISystemDevice device, LiveENet2InterfaceLegacy controller, IDistributedObjectListProperty<int> universes, IDmxInReceiver dmxInReceiver)
		{
			Device         = device;
			_controller    = controller;
			_universes     = universes;
			_dmxInReceiver = dmxInReceiver;
			_controller.IsOnlineChanged += OnControllerIsOnlineChanged;
			Attach(_controller.Device);
		}

		public ISystemDevice Device { get; }

		public ILiveDevice LiveInterface => _controller;

		public event EventHandler<DmxDataReceivedEventArgs> DmxDataReceived;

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
			if (!(e.Message is ENetDmxData frame))
				return;

			DmxDataReceived?.Invoke(this, new DmxDataReceivedEventArgs(frame.Port, frame.StartByte, frame.Data, frame.Data.Length));

			var universes = _universes?.Value.ToArray();
			if (universes == null || frame.Port >= universes.Length)
				return;

			fixed (byte* data = frame.Data)
			{
				_dmxInReceiver.HandleReceivedFrame(universes[frame.Port], HighResolutionCounter.Microseconds, frame.StartByte, frame.Data.Length, data);
			}
		}
	}
}
