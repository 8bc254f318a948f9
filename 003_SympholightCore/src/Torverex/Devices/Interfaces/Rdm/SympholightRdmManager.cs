using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Contracts.Rdm;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic.Args;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Rdm
{
	/// <summary>
	/// RDM on the DMX ports of the controllers: when a controller comes, the devices on its
	/// patched ports whose RDM is on in the show (the port's IsRdmEnabled attribute) are discovered
	/// (binary search with DISC_UNIQUE_BRANCH, each device found is muted) and put into the run-time
	/// model with their labels and DMX start address; devices that no longer answer stay there,
	/// marked as not connected, until removed from the model; parameters can then be read and
	/// written, and commands sent to a device or to all devices of a port or controller. Each
	/// controller runs one discovery at a time, and again when RDM of one of its ports changes.
	/// </summary>
	[SingletonService(typeof(SympholightRdmManager), typeof(IRdm))]
	public sealed class SympholightRdmManager : IRdm, IDisposable
	{
		/// <summary>
		/// The UID the program sends from (a prototype manufacturer ID of E1.20).
		/// </summary>
		public static readonly RdmUniqueId ControllerUniqueId = new RdmUniqueId(0x7FF0, 1);

		private const ulong HighestUniqueId = 0xFFFFFFFFFFFE;
		private static readonly ILog Log = LogManager.GetLogger(typeof(SympholightRdmManager));

		private readonly IDmxInterfaceRepository _dmxInterfaces;
		private readonly Dictionary<Guid, object> _discoveryLocks = new Dictionary<Guid, object>();
		private readonly HashSet<Guid> _controllers = new HashSet<Guid>();
		private byte _transactionNumber;

		public SympholightRdmManager(IDmxInterfaceRepository dmxInterfaces, RdmModelManager modelManager)
		{
			_dmxInterfaces = dmxInterfaces;
			ModelManager = modelManager;
			_dmxInterfaces.InterfaceAdded += OnInterfaceAdded;
			_dmxInterfaces.InterfaceRemoved += OnInterfaceRemoved;
			foreach (var controller in _dmxInterfaces.Interfaces.OfType<ITorverexDmxRdmInterface>())
				StartDiscovery(controller);
		}

		public RdmModelManager ModelManager { get; }

		public event EventHandler<RdmDeviceDiscoveryEventArgs> RdmDeviceDiscoveryEvent;

		public event EventHandler<RdmDeviceDiscoveryEventArgs> RdmDeviceLost;

		public void Dispose()
		{
			_dmxInterfaces.InterfaceAdded -= OnInterfaceAdded;
			_dmxInterfaces.InterfaceRemoved -= OnInterfaceRemoved;
		}

		/// <summary>
		/// Per port of the controller whether RDM runs on it (the port's attribute in the show);
		/// null for a controller that is not there.
		/// </summary>
		public IEnumerable<bool?> GetControllerRdmStatus(Guid controllerGuid)
		{
			var controller = FindController(controllerGuid);
			return controller == null ? null : Enumerable.Range(0, controller.PortCount).Select(port => (bool?) IsRdmEnabled(controller, port)).ToArray();
		}

		public bool? GetPortRdmStatus(Guid controllerGuid, int port)
		{
			var controller = FindController(controllerGuid);
			if (controller == null || port < 0 || port >= controller.PortCount)
				return null;
			return IsRdmEnabled(controller, port);
		}

		/// <summary>
		/// Switches RDM on every port of the controller on or off in the show.
		/// </summary>
		public void SetControllerRdmStatus(Guid controllerGuid, bool enabled)
		{
			var controller = FindController(controllerGuid);
			for (var port = 0; controller != null && port < controller.PortCount; port++)
				SetPortRdmStatus(controllerGuid, port, enabled);
		}

		/// <summary>
		/// Switches RDM on a port of the controller on or off: the port's attribute in the show,
		/// which the discovery follows (RdmShowTopologyObserver).
		/// </summary>
		public void SetPortRdmStatus(Guid controllerGuid, int port, bool enabled)
		{
			FindController(controllerGuid)?.Device.FindDmxOutputs().ElementAtOrDefault(port)?.SetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled, enabled);
		}

		/// <summary>
		/// Discovers the devices on every port of the controller where RDM is on and waits until it
		/// is done; the devices found are returned per port (none on a port where RDM is off; the
		/// devices found there before are lost).
		/// </summary>
		public IReadOnlyDictionary<int, RdmUniqueId[]> Discover(Guid controllerGuid)
		{
			var controller = FindController(controllerGuid);
			return controller == null ? new Dictionary<int, RdmUniqueId[]>() : Discover(controller);
		}

		/// <summary>
		/// Reads a parameter of a device found before; returns its data, or null when the device
		/// did not acknowledge. Device label, manufacturer label and DMX start address are stored
		/// in the model too.
		/// </summary>
		public byte[] Get(RdmIdentifier fixture, RdmParameterId parameterId, byte[] parameterData = null)
		{
			var element = ModelManager.RunTimeModel.FindTopologyElements(fixture).FirstOrDefault();
			var controller = element == null ? null : FindController(element.Id.ControllerGuid);
			if (controller == null)
				return null;

			return Get(controller, element, parameterId, parameterData);
		}

		/// <summary>
		/// Writes a parameter of a device found before; true when the device acknowledged.
		/// </summary>
		public bool Set(RdmIdentifier fixture, RdmParameterId parameterId, byte[] parameterData)
		{
			var element = ModelManager.RunTimeModel.FindTopologyElements(fixture).FirstOrDefault();
			var controller = element == null ? null : FindController(element.Id.ControllerGuid);
			if (controller == null)
				return false;

			var answer = Send(controller, (int) element.Id.PortId.Value, fixture.RdmUniqueId, fixture.SubDeviceIndex, RdmPacket.SetCommand, parameterId, parameterData);
			return answer != null && answer.CommandClass == RdmPacket.SetCommandResponse && answer.PortIdOrResponseType == RdmPacket.ResponseAck;
		}

		public IEnumerable<IRdmController> Controllers =>
			_dmxInterfaces.Interfaces.OfType<ITorverexDmxRdmInterface>().Select(c => new RdmController(this, c)).ToArray();

		public IRdmController GetControllerById(Guid controllerId)
		{
			var controller = FindController(controllerId);
			return controller == null ? null : new RdmController(this, controller);
		}

		public IRdmPort GetPortById(Guid controllerId, byte portIndex)
		{
			var controller = FindController(controllerId);
			return controller == null || portIndex >= controller.PortCount ? null : new RdmPort(this, controller, portIndex);
		}

		/// <summary>
		/// Sends a command on a port, to one device or (without device) to all; the answer is not
		/// waited for beyond the port's answer to the request.
		/// </summary>
		private void Send(ITorverexDmxRdmInterface controller, int port, IRdmCommand command, IRdmDeviceId deviceId)
		{
			var destination = deviceId == null ? RdmUniqueId.Broadcast : new RdmUniqueId(deviceId.ManufacturerId, deviceId.DeviceId);
			Send(controller, port, destination, deviceId?.SubDeviceIndex ?? 0, command.IsGetCommand ? RdmPacket.GetCommand : RdmPacket.SetCommand,
				(RdmParameterId) command.Pid, command.Payload);
		}

		private ITorverexDmxRdmInterface FindController(Guid controllerGuid)
		{
			return _dmxInterfaces.Interfaces.OfType<ITorverexDmxRdmInterface>().FirstOrDefault(c => c.Device?.ID == controllerGuid);
		}

		private static bool IsRdmEnabled(ITorverexDmxRdmInterface controller, int port)
		{
			return controller.Device.FindDmxOutputs().ElementAtOrDefault(port)?.GetAttributeValue(DmxMasterBusInterface.AttributeIsRdmEnabled) == true;
		}

		private void OnInterfaceAdded(object sender, ValueEventArgs<IDmxInterface> e)
		{
			if (e.Value is ITorverexDmxRdmInterface controller)
				StartDiscovery(controller);
		}

		private void OnInterfaceRemoved(object sender, ValueEventArgs<IDmxInterface> e)
		{
			var controllerGuid = e.Value.Device?.ID ?? Guid.Empty;
			lock (_controllers)
			{
				if (!_controllers.Remove(controllerGuid))
					return;
			}

			var model = ModelManager.RunTimeModel;
			var controllerElement = model.GetTopologyElement(new RdmModelElementId(controllerGuid, RdmModelElementTarget.Controller));
			if (controllerElement == null)
				return;

			model.SetConnected(controllerElement, false);
			foreach (var port in controllerElement.ReadOnlyChildrenCollection.Values.ToArray())
			{
				model.SetConnected(port, false);
				foreach (var device in port.ReadOnlyChildrenCollection.Values.Where(d => d.IsConnected).ToArray())
				{
					model.SetConnected(device, false);
					OnDeviceLost(device);
				}
			}
		}

		/// <summary>
		/// Discovers the controller again in the background, when it is there.
		/// </summary>
		internal void StartDiscovery(Guid controllerGuid)
		{
			var controller = FindController(controllerGuid);
			if (controller != null)
				StartDiscovery(controller);
		}

		private void StartDiscovery(ITorverexDmxRdmInterface controller)
		{
			Task.Run(() =>
			{
				try
				{
					Discover(controller);
				}
				catch (Exception exception)
				{
					Log.Error("RDM discovery failed", exception);
				}
			});
		}

		private IReadOnlyDictionary<int, RdmUniqueId[]> Discover(ITorverexDmxRdmInterface controller)
		{
			var controllerGuid = controller.Device.ID;
			object discoveryLock;
			lock (_discoveryLocks)
			{
				if (!_discoveryLocks.TryGetValue(controllerGuid, out discoveryLock))
					_discoveryLocks[controllerGuid] = discoveryLock = new object();
			}

			var result = new Dictionary<int, RdmUniqueId[]>();
			lock (discoveryLock)
			{
				lock (_controllers)
				{
					_controllers.Add(controllerGuid);
				}

				var model = ModelManager.RunTimeModel;
				var controllerElement = model.GetOrAddTopologyElement(new RdmModelElementId(controllerGuid, RdmModelElementTarget.Controller));
				model.SetConnected(controllerElement, true);
				controllerElement.IsCurrentlyDiscovered = true;
				for (var port = 0; port < controller.PortCount; port++)
				{
					var portElement = model.GetOrAddTopologyElement(new RdmModelElementId(controllerGuid, RdmModelElementTarget.Port) { PortId = (uint) port });
					model.SetConnected(portElement, true);
					portElement.IsCurrentlyDiscovered = true;
					var found = IsRdmEnabled(controller, port) ? DiscoverPort(controller, port) : new List<RdmUniqueId>();
					portElement.IsCurrentlyDiscovered = false;
					result[port] = found.ToArray();

					// A device no longer answering stays in the model, marked as not connected.
					foreach (var lost in portElement.ReadOnlyChildrenCollection.Values
						         .Where(d => d.IsConnected && !found.Contains(new RdmUniqueId(d.Id.ManufacturerId.Value, d.Id.DeviceId.Value))).ToArray())
					{
						model.SetConnected(lost, false);
						OnDeviceLost(lost);
					}

					foreach (var uniqueId in found)
					{
						var id = new RdmModelElementId(controllerGuid, RdmModelElementTarget.DeviceRootElement)
						{
							PortId = (uint) port,
							ManufacturerId = uniqueId.ManufacturerId,
							DeviceId = uniqueId.DeviceId
						};
						var existing = model.GetTopologyElement(id);
						var isNew = existing == null || !existing.IsConnected;
						var device = model.GetOrAddTopologyElement(id);
						model.SetConnected(device, true);
						Get(controller, device, RdmParameterId.ManufacturerLabel, null);
						Get(controller, device, RdmParameterId.DeviceLabel, null);
						Get(controller, device, RdmParameterId.DmxStartAddress, null);
						RdmResetDeviceEventAttribute.AddTo(device, this);
						RdmCapturePresetEventAttribute.AddTo(device, this);
						RdmPresetPlaybackEventAttribute.AddTo(device, this);
						RdmPerformSelfTestStateAttribute.AddTo(device, this);
						RdmCommsStatusAttribute.AddTo(device, this);
						RdmLockStateEventAttribute.AddTo(device, this);
						RdmRecordSensorEventAttribute.AddTo(device, this);
						RdmStatusMessageAttribute.Read(device, this);
						if (isNew)
							RdmDeviceDiscoveryEvent?.Invoke(this, new RdmDeviceDiscoveryEventArgs(RdmDeviceDiscoveryEventType.Discovered, device));
					}
				}

				controllerElement.IsCurrentlyDiscovered = false;
				RdmDeviceDiscoveryEvent?.Invoke(this, new RdmDeviceDiscoveryEventArgs(RdmDeviceDiscoveryEventType.Finished, controllerElement));
			}

			return result;
		}

		private void OnDeviceLost(RdmTopologyElement device)
		{
			var args = new RdmDeviceDiscoveryEventArgs(RdmDeviceDiscoveryEventType.DeviceRemoved, device);
			RdmDeviceLost?.Invoke(this, args);
			RdmDeviceDiscoveryEvent?.Invoke(this, args);
		}

		private List<RdmUniqueId> DiscoverPort(ITorverexDmxRdmInterface controller, int port)
		{
			var found = new List<RdmUniqueId>();
			Send(controller, port, RdmUniqueId.Broadcast, 0, RdmPacket.DiscoveryCommand, RdmParameterId.DiscUnMute, null);
			DiscoverBranch(controller, port, 0, HighestUniqueId, found);
			return found;
		}

		/// <summary>
		/// Asks the devices with a UID between lower and upper to answer: nothing means none is
		/// left, a readable UID is muted and the range asked again, and an unreadable answer
		/// (several devices) splits the range in halves.
		/// </summary>
		private void DiscoverBranch(ITorverexDmxRdmInterface controller, int port, ulong lower, ulong upper, List<RdmUniqueId> found)
		{
			while (true)
			{
				var request = CreateRequest(port, RdmUniqueId.Broadcast, 0, RdmPacket.DiscoveryCommand, RdmParameterId.DiscUniqueBranch, RdmPacket.BranchBounds(lower, upper));
				var status = controller.SendRdm(port, request.ToBytes(), out var answer);
				if (status == ENetLineStatus.NoAnswer)
					return;

				if (status == ENetLineStatus.Answer && RdmPacket.TryDecodeDiscoveryResponse(answer, out var uniqueId)
				    && RdmPacket.ToNumber(uniqueId) >= lower && RdmPacket.ToNumber(uniqueId) <= upper)
				{
					var mute = Send(controller, port, uniqueId, 0, RdmPacket.DiscoveryCommand, RdmParameterId.DiscMute, null);
					if (mute != null && mute.CommandClass == RdmPacket.DiscoveryCommandResponse && mute.Source == uniqueId)
					{
						if (!found.Contains(uniqueId))
							found.Add(uniqueId);
						continue;
					}
				}

				if (lower == upper)
					return;

				var middle = lower + (upper - lower) / 2;
				DiscoverBranch(controller, port, lower, middle, found);
				DiscoverBranch(controller, port, middle + 1, upper, found);
				return;
			}
		}

		private byte[] Get(ITorverexDmxRdmInterface controller, RdmTopologyElement element, RdmParameterId parameterId, byte[] parameterData)
		{
			var uniqueId = new RdmUniqueId(element.Id.ManufacturerId.Value, element.Id.DeviceId.Value);
			var answer = Send(controller, (int) element.Id.PortId.Value, uniqueId, element.Id.SubDeviceIndex ?? 0, RdmPacket.GetCommand, parameterId, parameterData);
			if (answer == null || answer.CommandClass != RdmPacket.GetCommandResponse || answer.PortIdOrResponseType != RdmPacket.ResponseAck)
				return null;

			var data = answer.ParameterData;
			var model = ModelManager.RunTimeModel;
			var identifier = RdmElement.GetIdentifier(parameterId);
			switch (parameterId)
			{
				case RdmParameterId.DeviceLabel:
				case RdmParameterId.ManufacturerLabel:
					model.SetAttributeValue(element, identifier, Encoding.ASCII.GetString(data).TrimEnd('\0'));
					break;
				case RdmParameterId.DmxStartAddress when data.Length >= 2:
					model.SetAttributeValue(element, identifier, (ushort) (data[0] << 8 | data[1]));
					break;
			}

			return data;
		}

		/// <summary>
		/// Sends a request and returns the device's answer; null when none (or none readable)
		/// came.
		/// </summary>
		private RdmPacket Send(ITorverexDmxRdmInterface controller, int port, RdmUniqueId destination, ushort subDevice, byte commandClass, RdmParameterId parameterId, byte[] parameterData)
		{
			var request = CreateRequest(port, destination, subDevice, commandClass, parameterId, parameterData);
			var status = controller.SendRdm(port, request.ToBytes(), out var answer);
			if (status != ENetLineStatus.Answer)
				return null;

			var response = RdmPacket.Parse(answer);
			return response != null && response.TransactionNumber == request.TransactionNumber && response.Destination == ControllerUniqueId ? response : null;
		}

		private RdmPacket CreateRequest(int port, RdmUniqueId destination, ushort subDevice, byte commandClass, RdmParameterId parameterId, byte[] parameterData)
		{
			return new RdmPacket
			{
				Destination = destination,
				Source = ControllerUniqueId,
				TransactionNumber = unchecked(++_transactionNumber),
				PortIdOrResponseType = (byte) (port + 1),
				SubDevice = subDevice,
				CommandClass = commandClass,
				ParameterId = parameterId,
				ParameterData = parameterData ?? new byte[0]
			};
		}

		private sealed class RdmController : IRdmController
		{
			private readonly SympholightRdmManager _manager;
			private readonly ITorverexDmxRdmInterface _controller;

			public RdmController(SympholightRdmManager manager, ITorverexDmxRdmInterface controller)
			{
				_manager = manager;
				_controller = controller;
			}

			public Guid Id => _controller.Device.ID;

			public void Send(IRdmCommand command, IRdmDeviceId deviceId)
			{
				for (var port = 0; port < _controller.PortCount; port++)
					_manager.Send(_controller, port, command, deviceId);
			}
		}

		private sealed class RdmPort : IRdmPort
		{
			private readonly SympholightRdmManager _manager;
			private readonly ITorverexDmxRdmInterface _controller;
			private readonly int _port;

			public RdmPort(SympholightRdmManager manager, ITorverexDmxRdmInterface controller, int port)
			{
				_manager = manager;
				_controller = controller;
				_port = port;
			}

			public void Send(IRdmCommand command, IRdmDeviceId deviceId)
			{
				_manager.Send(_controller, _port, command, deviceId);
			}
		}
	}
}
