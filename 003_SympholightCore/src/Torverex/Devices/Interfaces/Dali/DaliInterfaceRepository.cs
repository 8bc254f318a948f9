using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// Keeps the DALI lines of the devices: one interface for each ENet controller of the show
	/// while a live controller is matched to it.
	/// </summary>
	[SingletonService(typeof(IDaliInterfaceRepository))]
	public sealed class DaliInterfaceRepository : FunctionalInterfaceRepository<IDaliInterface>, IDaliInterfaceRepository
	{
		private readonly DevicesManager _devicesManager;
		private readonly FunctionalInterfaceProvider _functionalInterfaceProvider;
		private readonly Dictionary<IManagedDevice, ENetDaliInterface> _interfaces = new Dictionary<IManagedDevice, ENetDaliInterface>();
		private bool _initialized;

		public DaliInterfaceRepository(DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider)
		{
			_devicesManager = devicesManager;
			_functionalInterfaceProvider = functionalInterfaceProvider;
		}

		/// <summary>
		/// Starts following the device manager.
		/// </summary>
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
			if (_initialized)
			{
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

			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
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
			ENetDaliInterface oldInterface;
			lock (_interfaces)
			{
				_interfaces.TryGetValue(controller, out oldInterface);
				_interfaces.Remove(controller);
			}

			if (oldInterface != null)
			{
				_functionalInterfaceProvider.Unregister(oldInterface);
				Remove(oldInterface);
			}

			// The older ENet2 controllers and those of the Sympl family.
			if (!follow || !(controller.LiveDevice is LiveENet2InterfaceLegacy || controller.LiveDevice is LiveENet2InterfaceSympl) || controller.SystemDevice == null)
				return;

			var newInterface = new ENetDaliInterface(controller.SystemDevice, (LiveENetInterface<PhysicalAddress>) controller.LiveDevice);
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
