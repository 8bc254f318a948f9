using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// Keeps the devices of the show and the live devices found, matches them, and mutes all
	/// output on request.
	/// </summary>
	public interface IDevicesManager
	{
		bool IsMuted { get; }

		/// <summary>
		/// While set, no output (DMX frames) is sent to the devices.
		/// </summary>
		bool MuteOutput { get; set; }

		event EventHandler<bool> IsMutedChanged;

		event EventHandler<ListChangedEventArgs<IManagedDevice>> InterfacesChanged;

		event EventHandler<ListChangedEventArgs<IManagedDevice>> EndpointDevicesChanged;

		event EventHandler<ValueEventArgs<ILiveDevice>> LiveDeviceAdded;

		event EventHandler<ValueEventArgs<ILiveDevice>> LiveDeviceRemoved;

		/// <summary>
		/// The other Sympholight instances on the network changed.
		/// </summary>
		event EventHandler SympholightInstancesChanged;

		/// <summary>
		/// The other Sympholight instances found on the network.
		/// </summary>
		Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.ILiveENet2InterfaceSympholight[] GetSympholightInstances();

		IManagedInterface[] GetInterfaces();

		IManagedDevice[] GetEndpointDevices();

		IManagedDevice[] GetAllDevicesInShow();

		IManagedDevice GetManagedDevice(ISystemDevice systemDevice);

		/// <summary>
		/// The controller an endpoint is wired to in the show, or null.
		/// </summary>
		IManagedDevice GetConnectedController(IManagedDevice endpoint);

		IManagedInterface GetManagedInterface(ILiveDevice liveDevice);

		/// <summary>
		/// The managed device that holds the live device (matched to the show or not).
		/// </summary>
		IManagedDevice GetManagedEndpointDevice(ILiveDevice liveDevice);

		/// <summary>
		/// The managed device of the live device while it is not matched to a device of the show
		/// (null once it is).
		/// </summary>
		IManagedDevice GetManagedAvailableEndpointDevice(ILiveDevice liveDevice);

		/// <summary>
		/// The attribute that holds the address of the device of the show (on the device or one of
		/// its bus interfaces), or null.
		/// </summary>
		Torverex.Devices.Contracts.Internal.Configuration.Accessors.IAttributeAccessorBase GetAddressAttributeForSystemDevice(ISystemDevice systemDevice);

		/// <summary>
		/// The value of the device's address attribute that stands for "no address" (the empty value
		/// of its type); false when the device has no address attribute.
		/// </summary>
		bool GetEmptyAddress(ISystemDevice systemDevice, out object address);

		void AddLiveDevice(ILiveDevice liveDevice, ISystemDeviceType systemDeviceType);

		void RemoveLiveDevice(ILiveDevice liveDevice);

		/// <summary>
		/// Makes the system device represent the live device of the managed device from now on.
		/// </summary>
		bool MatchLiveDeviceToSystemDevice(IManagedDevice managedDevice, ISystemDevice systemDevice);

		void SetMuted(bool isMuted);
	}
}
