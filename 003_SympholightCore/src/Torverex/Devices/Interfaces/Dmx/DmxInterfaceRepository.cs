using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Dmx
{
	/// <summary>
	/// The DMX interfaces of the ENet controllers of the show: one for each controller of the
	/// show while a live controller is matched to it.
	/// </summary>
	[SingletonService(typeof(IDmxInterfaceRepository))]
	public sealed class DmxInterfaceRepository : FunctionalInterfaceRepository<IDmxInterface>, IDmxInterfaceRepository
	{
		private readonly DevicesManager _devicesManager;
		private readonly FunctionalInterfaceProvider _functionalInterfaceProvider;
		private readonly IDmxInReceiver _dmxInReceiver;
		private readonly Dictionary<IManagedDevice, ENetDmxInterface> _interfaces = new Dictionary<IManagedDevice, ENetDmxInterface>();
		private bool _initialized;

		public DmxInterfaceRepository(DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider, IDmxInReceiver dmxInReceiver)
		{
			_devicesManager              = devicesManager;
			_functionalInterfaceProvider = functionalInterfaceProvider;
			_dmxInReceiver               = dmxInReceiver;
		}

		public void Initialize()
		{
			if (_initialized)
				return;

			_initialized = true;
			_devicesManager.InterfacesChanged += OnInterfacesChanged;
			foreach (var controller in _devicesManager.GetInterfaces())
				Follow(controller);
		}

		public void Dispose()
		{
			if (!_initialized)
				return;

			_initialized = false;
			_devicesManager.InterfacesChanged -= OnInterfacesChanged;
			IManagedDevice[] controllers;
			lock (_interfaces)
			{
				controllers = _interfaces.Keys.ToArray();
			}

			foreach (var controller in controllers)
			{
				controller.LiveDeviceChanged -= OnLiveDeviceChanged;
				Update(controller, false);
			}
		}

		private void Follow(IManagedDevice controller)
		{
			if (!controller.IsShowElement)
				return;

			controller.LiveDeviceChanged += OnLiveDeviceChanged;
			Update(controller, true);
		}

		private void Update(IManagedDevice controller, bool follow)
		{
			ENetDmxInterface oldInterface;
			lock (_interfaces)
			{
				_interfaces.TryGetValue(controller, out oldInterface);
				_interfaces.Remove(controller);
			}

			if (oldInterface != null)
			{
				_functionalInterfaceProvider.Unregister(oldInterface);
				Remove(oldInterface);
				oldInterface.Dispose();
			}

			if (!follow || !(controller.LiveDevice is LiveENet2InterfaceLegacy liveController) || controller.SystemDevice == null)
				return;

			var newInterface = new ENetDmxInterface(controller.SystemDevice, liveController, _devicesManager.GetDmxUniverses(controller.SystemDevice), _dmxInReceiver);
			lock (_interfaces)
			{
				_interfaces[controller] = newInterface;
			}

			_functionalInterfaceProvider.Register(newInterface);
			Add(newInterface);
		}

		private void OnLiveDeviceChanged(object sender, ValueChangedEventArgs<ILiveDevice> e)
		{
			Update((IManagedDevice) sender, true);
		}

		private void OnInterfacesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
		{
			foreach (var controller in e.OldItems ?? new IManagedDevice[0])
			{
				controller.LiveDeviceChanged -= OnLiveDeviceChanged;
				Update(controller, false);
			}

			foreach (var controller in e.NewItems ?? new IManagedDevice[0])
				Follow(controller);
		}
	}
}
