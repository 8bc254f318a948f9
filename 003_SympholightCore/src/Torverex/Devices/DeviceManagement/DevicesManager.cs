using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.DistributedData;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// Keeps the devices of the show (from the system model) and the live devices found, and
	/// matches them: each device of the show has a configured device that names the live device
	/// it stands for (type and identifier); each live device enters the live device repository,
	/// and the configured device repository links the two. Controllers (devices of an ENet device
	/// type) are interfaces, all other devices endpoints. A live device without a match is kept
	/// as a managed device that is not in the show.
	/// </summary>
	[SingletonService(typeof(DevicesManager), typeof(IDevicesManager))]
	public sealed class DevicesManager : IDevicesManager
	{
		public const string DmxUniversesPropertyName = "DmxUniverses";

		private static readonly ILog Log = LogManager.GetLogger(typeof(DevicesManager));

		private readonly object _sync = new object();
		private readonly ISystemModel _systemModel;
		private readonly ConfiguredDeviceRepository _configuredDevices;
		private readonly ManagedLiveDeviceRepository _liveDevices;
		private readonly List<ManagedDevice> _interfaces = new List<ManagedDevice>();
		private readonly List<ManagedDevice> _endpoints = new List<ManagedDevice>();
		private readonly Dictionary<ILiveDevice, ManagedLiveDevice> _liveEntries = new Dictionary<ILiveDevice, ManagedLiveDevice>();
		private readonly Dictionary<ILiveDevice, ISystemDeviceType> _liveDeviceTypes = new Dictionary<ILiveDevice, ISystemDeviceType>();
		private readonly Dictionary<ConfiguredDevice, IDistributedObjectListProperty<int>> _dmxUniverses = new Dictionary<ConfiguredDevice, IDistributedObjectListProperty<int>>();
		private readonly Dictionary<Guid, ManagedDevice> _devicesJoiningShow = new Dictionary<Guid, ManagedDevice>();
		private bool _isMuted;

		public DevicesManager(ISystemModel systemModel, ConfiguredDeviceRepository configuredDevices, ManagedLiveDeviceRepository liveDevices)
		{
			_systemModel       = systemModel;
			_configuredDevices = configuredDevices;
			_liveDevices       = liveDevices;

			_systemModel.DevicesCreated += OnSystemDevicesCreated;
			_systemModel.DeviceDeleted  += OnSystemDeviceDeleted;
			_systemModel.Cleared        += OnSystemModelCleared;
			_systemModel.AttributeChanged += OnSystemAttributeChanged;
			_systemModel.DeviceConnected += OnSystemDeviceConnectionChanged;
			_systemModel.DeviceDisconnected += OnSystemDeviceConnectionChanged;
			_systemModel.BusCreated += OnSystemBussesChanged;
			_systemModel.BusDeleted += OnSystemBussesChanged;
			AddSystemDevices(_systemModel.Devices);
		}

		public bool IsMuted => _isMuted;

		public bool MuteOutput { get; set; }

		public event EventHandler<bool> IsMutedChanged;

		public event EventHandler<ListChangedEventArgs<IManagedDevice>> InterfacesChanged;

		public event EventHandler<ListChangedEventArgs<IManagedDevice>> EndpointDevicesChanged;

		public event EventHandler<ValueEventArgs<ILiveDevice>> LiveDeviceAdded;

		public event EventHandler<ValueEventArgs<ILiveDevice>> LiveDeviceRemoved;

		/// <summary>
		/// Raised when the cooperation layer (LiveDeviceTracker) reports another Sympholight
		/// instance found or lost.
		/// </summary>
		public event EventHandler SympholightInstancesChanged;

		private readonly List<Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight> _sympholightInstances =
			new List<Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight>();

		public Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight[] GetSympholightInstances()
		{
			lock (_sync)
			{
				return _sympholightInstances.ToArray();
			}
		}

		/// <summary>
		/// The cooperation layer reports an instance it found (true: added) or lost (false);
		/// SympholightInstancesChanged is raised when the list changed.
		/// </summary>
		internal void SetSympholightInstanceFound(Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight instance, bool found)
		{
			lock (_sync)
			{
				if (found == _sympholightInstances.Contains(instance))
					return;
				if (found)
					_sympholightInstances.Add(instance);
				else
					_sympholightInstances.Remove(instance);
			}

			SympholightInstancesChanged?.Invoke(this, EventArgs.Empty);
		}

		public IManagedInterface[] GetInterfaces()
		{
			lock (_sync)
			{
				return _interfaces.Cast<IManagedInterface>().ToArray();
			}
		}

		public IManagedDevice[] GetEndpointDevices()
		{
			lock (_sync)
			{
				return _endpoints.Cast<IManagedDevice>().ToArray();
			}
		}

		public IManagedDevice[] GetAllDevicesInShow()
		{
			lock (_sync)
			{
				return _interfaces.Concat(_endpoints).Where(d => d.IsShowElement).Cast<IManagedDevice>().ToArray();
			}
		}

		public IManagedDevice GetManagedDevice(ISystemDevice systemDevice)
		{
			if (systemDevice == null)
				return null;

			lock (_sync)
			{
				return _interfaces.Concat(_endpoints).FirstOrDefault(d => d.SystemDevice?.ID == systemDevice.ID);
			}
		}

		/// <summary>
		/// The controller an endpoint is wired to in the show: the managed interface whose device
		/// holds another role of a bus the endpoint's device is connected to; null when the
		/// endpoint is not in the show or not connected.
		/// </summary>
		public IManagedDevice GetConnectedController(IManagedDevice endpoint)
		{
			var systemDevice = endpoint?.SystemDevice;
			if (systemDevice == null)
				return null;

			foreach (var busInterface in systemDevice.BusInterfaces)
			{
				var role = busInterface.BusConnection;
				if (role?.Bus == null)
					continue;

				foreach (var controllerInterface in role.Bus.Roles.Where(r => r != role).SelectMany(r => r.Devices))
				{
					lock (_sync)
					{
						var controller = _interfaces.FirstOrDefault(d => d.SystemDevice != null && d.SystemDevice.ID == controllerInterface.Device?.ID);
						if (controller != null)
							return controller;
					}
				}
			}

			return null;
		}

		public IManagedInterface GetManagedInterface(ILiveDevice liveDevice)
		{
			lock (_sync)
			{
				return _interfaces.FirstOrDefault(d => ReferenceEquals(d.LiveDevice, liveDevice));
			}
		}

		public IManagedDevice GetManagedEndpointDevice(ILiveDevice liveDevice)
		{
			if (liveDevice == null)
				return null;

			lock (_sync)
			{
				return _endpoints.Concat(_interfaces).FirstOrDefault(d => ReferenceEquals(d.LiveDevice, liveDevice));
			}
		}

		public IManagedDevice GetManagedAvailableEndpointDevice(ILiveDevice liveDevice)
		{
			var managedDevice = GetManagedEndpointDevice(liveDevice);
			return managedDevice == null || managedDevice.IsShowElement ? null : managedDevice;
		}

		/// <summary>
		/// The first attribute named "...Address" of the device's bus interfaces, else of the device.
		/// </summary>
		public IAttributeAccessorBase GetAddressAttributeForSystemDevice(ISystemDevice systemDevice)
		{
			if (systemDevice == null)
				return null;

			return systemDevice.BusInterfaces.SelectMany(i => i.Attributes).Concat(systemDevice.Attributes)
				.FirstOrDefault(a => a.Descriptor.Identifier.EndsWith("Address", StringComparison.Ordinal));
		}

		public bool GetEmptyAddress(ISystemDevice systemDevice, out object address)
		{
			address = null;
			var type = GetAddressAttributeForSystemDevice(systemDevice)?.GetValue()?.GetType();
			if (type == null)
				return false;

			if (type == typeof(string))
				address = string.Empty;
			else if (type.IsValueType)
				address = Activator.CreateInstance(type);
			else
				return false;

			return true;
		}

		/// <summary>
		/// Takes in a live device of the given system device type; it is matched to the device of
		/// the show of that type that names its identifier, if there is one.
		/// </summary>
		public void AddLiveDevice(ILiveDevice liveDevice, ISystemDeviceType systemDeviceType)
		{
			lock (_sync)
			{
				if (_liveEntries.ContainsKey(liveDevice))
					return;
			}

			// Creating the entry links it at once when a configured device names it, which gives
			// the live device to the device of the show; otherwise it is kept outside the show.
			var entry = _liveDevices.Add(this, liveDevice, systemDeviceType.Name);
			ManagedDevice unmatched = null;
			lock (_sync)
			{
				_liveEntries[liveDevice]     = entry;
				_liveDeviceTypes[liveDevice] = systemDeviceType;
				if (entry.ConfiguredDevice == null)
				{
					unmatched = new ManagedDevice(this, null, liveDevice, systemDeviceType);
					_interfaces.Add(unmatched);
				}
			}

			Log.InfoFormat("Live device {0} ({1}, {2}) added{3}.", liveDevice.Name, systemDeviceType.Name, liveDevice.GetIdentifierString(),
				unmatched == null ? ", matched to the show" : string.Empty);
			LiveDeviceAdded?.Invoke(this, new ValueEventArgs<ILiveDevice>(liveDevice));
			if (unmatched != null)
				RaiseInterfacesChanged(null, new IManagedDevice[] { unmatched }, ListAction.Add);
		}

		public void RemoveLiveDevice(ILiveDevice liveDevice)
		{
			ManagedLiveDevice entry;
			lock (_sync)
			{
				if (!_liveEntries.TryGetValue(liveDevice, out entry))
					return;

				_liveEntries.Remove(liveDevice);
				_liveDeviceTypes.Remove(liveDevice);
			}

			_liveDevices.Delete(entry.Identifier);

			ManagedDevice unmatched;
			lock (_sync)
			{
				unmatched = _interfaces.FirstOrDefault(d => !d.IsShowElement && ReferenceEquals(d.LiveDevice, liveDevice));
				if (unmatched != null)
					_interfaces.Remove(unmatched);
			}

			if (unmatched != null)
			{
				unmatched.LiveDevice = null;
				RaiseInterfacesChanged(new IManagedDevice[] { unmatched }, null, ListAction.Remove);
			}

			Log.InfoFormat("Live device {0} ({1}) removed.", liveDevice.Name, liveDevice.GetIdentifierString());
			LiveDeviceRemoved?.Invoke(this, new ValueEventArgs<ILiveDevice>(liveDevice));
		}

		/// <summary>
		/// Names the live device of managedDevice in the configured device of systemDevice; the
		/// repository then links them. False when one of them is unknown or has no live device.
		/// </summary>
		public bool MatchLiveDeviceToSystemDevice(IManagedDevice managedDevice, ISystemDevice systemDevice)
		{
			var liveDevice = managedDevice?.LiveDevice;
			if (liveDevice == null || systemDevice == null)
				return false;

			ManagedLiveDevice entry;
			lock (_sync)
			{
				_liveEntries.TryGetValue(liveDevice, out entry);
			}

			var configuredDevice = _configuredDevices.Find(systemDevice.ID.ToString());
			if (entry == null || configuredDevice == null || configuredDevice.Type != entry.Type)
				return false;

			configuredDevice.LiveDeviceIdentifier.Value = entry.Identifier;
			return ReferenceEquals(configuredDevice.LiveDevice, entry);
		}

		public void SetMuted(bool isMuted)
		{
			if (_isMuted == isMuted)
				return;

			_isMuted = isMuted;
			Log.InfoFormat(isMuted ? "Device output muted." : "Device output unmuted.");
			IsMutedChanged?.Invoke(this, isMuted);
		}

		/// <summary>
		/// The DMX universe of each DMX port of the device of the show, in port order.
		/// </summary>
		public IDistributedObjectListProperty<int> GetDmxUniverses(ISystemDevice systemDevice)
		{
			var configuredDevice = _configuredDevices.Find(systemDevice.ID.ToString());
			return configuredDevice == null ? null : GetDmxUniversesProperty(configuredDevice);
		}

		internal IDistributedObjectListProperty<int> GetDmxUniversesProperty(ConfiguredDevice configuredDevice)
		{
			lock (_sync)
			{
				return _dmxUniverses.TryGetValue(configuredDevice, out var property) ? property : null;
			}
		}

		/// <summary>
		/// Puts a live device that is not in the show into it: a system device of its type with the
		/// given id is created, and its configured device names the live device.
		/// </summary>
		internal void AddToShow(ManagedDevice managedDevice, Guid systemDeviceId)
		{
			if (managedDevice.IsShowElement || managedDevice.LiveDevice == null || managedDevice.DeviceType == null)
				return;

			lock (_sync)
			{
				_devicesJoiningShow[systemDeviceId] = managedDevice;
			}

			_systemModel.Create(managedDevice.DeviceType, systemDeviceId);
		}

		internal void OnLiveDeviceLinked(ManagedLiveDevice entry, ConfiguredDevice configuredDevice)
		{
			ManagedDevice showDevice, unmatched;
			lock (_sync)
			{
				showDevice = _interfaces.Concat(_endpoints).FirstOrDefault(d => d.SystemDevice?.ID.ToString() == configuredDevice.Identifier);
				unmatched  = _interfaces.FirstOrDefault(d => !d.IsShowElement && ReferenceEquals(d.LiveDevice, entry.Device));
				if (showDevice == null)
					return;

				if (unmatched != null)
					_interfaces.Remove(unmatched);
			}

			if (unmatched != null)
			{
				unmatched.LiveDevice = null;
				RaiseInterfacesChanged(new IManagedDevice[] { unmatched }, null, ListAction.Remove);
			}

			(entry.Device as ISystemDeviceAssignment)?.AssignSystemDevice(showDevice.SystemDevice);
			showDevice.LiveDevice = entry.Device;
			Log.InfoFormat("Live device {0} ({1}) matched to {2}.", entry.Device.Name, entry.Identifier, showDevice.Name);
		}

		internal void OnLiveDeviceUnlinked(ManagedLiveDevice entry)
		{
			ManagedDevice showDevice;
			ManagedDevice unmatched = null;
			lock (_sync)
			{
				showDevice = _interfaces.Concat(_endpoints).FirstOrDefault(d => d.IsShowElement && ReferenceEquals(d.LiveDevice, entry.Device));
				if (showDevice == null)
					return;

				// A live device that is still there stays known, outside the show.
				if (_liveEntries.ContainsKey(entry.Device))
				{
					_liveDeviceTypes.TryGetValue(entry.Device, out var liveDeviceType);
					unmatched = new ManagedDevice(this, null, entry.Device, liveDeviceType);
					_interfaces.Add(unmatched);
				}
			}

			showDevice.LiveDevice = null;
			(entry.Device as ISystemDeviceAssignment)?.RemoveSystemDevice();
			if (unmatched != null)
				RaiseInterfacesChanged(null, new IManagedDevice[] { unmatched }, ListAction.Add);
		}

		private void AddSystemDevices(IEnumerable<ISystemDevice> systemDevices)
		{
			var addedInterfaces = new List<IManagedDevice>();
			var addedEndpoints  = new List<IManagedDevice>();
			var joinedInterfaces = new List<IManagedDevice>();
			foreach (var systemDevice in systemDevices)
			{
				ManagedDevice managedDevice;
				ManagedLiveDevice joiningEntry = null;
				var isInterface = ENetDeviceTypeMappings.IsENetDeviceType(systemDevice.Type);
				lock (_sync)
				{
					// A live device joining the show keeps its managed device, which now stands
					// for the new system device.
					if (_devicesJoiningShow.TryGetValue(systemDevice.ID, out managedDevice))
					{
						_devicesJoiningShow.Remove(systemDevice.ID);
						if (managedDevice.LiveDevice != null)
							_liveEntries.TryGetValue(managedDevice.LiveDevice, out joiningEntry);
					}

					if (joiningEntry == null)
					{
						managedDevice = new ManagedDevice(this, systemDevice, null);
						(isInterface ? _interfaces : _endpoints).Add(managedDevice);
					}
				}

				if (joiningEntry != null)
				{
					managedDevice.SystemDevice = systemDevice;
					joinedInterfaces.Add(managedDevice);
				}
				else
				{
					(isInterface ? addedInterfaces : addedEndpoints).Add(managedDevice);
				}

				// The configured device outlives a reload of the show, with the live device it
				// names; it links at once when that live device is there.
				var configuredDevice = _configuredDevices.Find(systemDevice.ID.ToString())
				                       ?? _configuredDevices.Create(systemDevice.Type?.Name ?? string.Empty, systemDevice.ID.ToString());
				lock (_sync)
				{
					if (!_dmxUniverses.ContainsKey(configuredDevice))
						_dmxUniverses[configuredDevice] = configuredDevice.AddListProperty<int>(DmxUniversesPropertyName);
				}

				UpdateDmxUniverses(systemDevice);

				if (joiningEntry != null)
					configuredDevice.LiveDeviceIdentifier.Value = joiningEntry.Identifier;
				else if (configuredDevice.LiveDevice is ManagedLiveDevice entry)
					OnLiveDeviceLinked(entry, configuredDevice);
			}

			if (joinedInterfaces.Count > 0)
				RaiseInterfacesChanged(joinedInterfaces, joinedInterfaces, ListAction.Update);

			if (addedInterfaces.Count > 0)
				RaiseInterfacesChanged(null, addedInterfaces, ListAction.Add);
			if (addedEndpoints.Count > 0)
				EndpointDevicesChanged?.Invoke(this, new ListChangedEventArgs<IManagedDevice>(null, addedEndpoints, ListAction.Add));
		}

		private void RemoveSystemDevices(IEnumerable<ISystemDevice> systemDevices)
		{
			var removedInterfaces = new List<IManagedDevice>();
			var removedEndpoints  = new List<IManagedDevice>();
			foreach (var systemDevice in systemDevices)
			{
				ManagedDevice managedDevice;
				bool isInterface;
				lock (_sync)
				{
					managedDevice = _interfaces.Concat(_endpoints).FirstOrDefault(d => d.SystemDevice?.ID == systemDevice.ID);
					if (managedDevice == null)
						continue;

					isInterface = _interfaces.Remove(managedDevice);
					_endpoints.Remove(managedDevice);
				}

				var configuredDevice = _configuredDevices.Find(systemDevice.ID.ToString());
				if (configuredDevice != null)
				{
					lock (_sync)
					{
						_dmxUniverses.Remove(configuredDevice);
					}

					_configuredDevices.Delete(configuredDevice.Identifier);
				}

				managedDevice.SystemDevice = null;
				(isInterface ? removedInterfaces : removedEndpoints).Add(managedDevice);
			}

			if (removedInterfaces.Count > 0)
				RaiseInterfacesChanged(removedInterfaces, null, ListAction.Remove);
			if (removedEndpoints.Count > 0)
				EndpointDevicesChanged?.Invoke(this, new ListChangedEventArgs<IManagedDevice>(removedEndpoints, null, ListAction.Remove));
		}

		private void RaiseInterfacesChanged(IList<IManagedDevice> oldItems, IList<IManagedDevice> newItems, ListAction action)
		{
			InterfacesChanged?.Invoke(this, new ListChangedEventArgs<IManagedDevice>(oldItems, newItems, action));
		}

		private void OnSystemDevicesCreated(object sender, SystemDeviceEventArgs e)
		{
			AddSystemDevices(e.Devices);
		}

		private void OnSystemDeviceDeleted(object sender, SystemDeviceEventArgs e)
		{
			RemoveSystemDevices(e.Devices);
		}

		/// <summary>
		/// A device of the show renamed: its managed device reports its new display name.
		/// </summary>
		private void OnSystemAttributeChanged(object sender, AttributeEventArgs e)
		{
			var attribute = e.Attribute;
			if (attribute?.Owner is ISystemDevice systemDevice && ReferenceEquals(attribute.Descriptor, systemDevice.NameAttributeDescriptor))
				(GetManagedDevice(systemDevice) as ManagedDevice)?.OnSystemDeviceRenamed();
		}

		/// <summary>
		/// The universes of a device of the show with DMX ports are those of the DMX lines its
		/// ports are on, in port order, numbered as the engine's frame numbers them (-1: no line).
		/// </summary>
		private void UpdateDmxUniverses(ISystemDevice systemDevice)
		{
			var ports = systemDevice.FindDmxOutputs().ToArray();
			var universes = ports.Length == 0 ? null : GetDmxUniverses(systemDevice);
			if (universes != null)
				universes.Value = ports.Select(port => port.BusConnection?.Bus == null ? -1 : DmxUniverseMerger.GetUniverseNumber(port.BusConnection.Bus)).ToArray();
		}

		private void OnSystemDeviceConnectionChanged(object sender, BusRoleEventArgs e)
		{
			if (e.BusInterface?.Device != null)
				UpdateDmxUniverses(e.BusInterface.Device);
		}

		/// <summary>
		/// A line made or removed renumbers the lines after it.
		/// </summary>
		private void OnSystemBussesChanged(object sender, BusEventArgs e)
		{
			foreach (var systemDevice in _systemModel.Devices.ToArray())
				UpdateDmxUniverses(systemDevice);
		}

		private void OnSystemModelCleared(object sender, EventArgs e)
		{
			ISystemDevice[] systemDevices;
			lock (_sync)
			{
				systemDevices = _interfaces.Concat(_endpoints).Where(d => d.IsShowElement).Select(d => d.SystemDevice).ToArray();
			}

			RemoveSystemDevices(systemDevices);
		}
	}
}
