using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Contracts.Devices;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// The controllers as the device manager knows them (in the show, found on the network, or
	/// both), described for the outside (web API).
	/// </summary>
	[SingletonService(typeof(IControllerInfos))]
	public sealed class ControllerInfoProvider : IControllerInfos
	{
		private readonly IDevicesManager _devicesManager;

		public ControllerInfoProvider(IDevicesManager devicesManager)
		{
			_devicesManager = devicesManager;
		}

		public IControllerInfo[] GetControllerInfos()
		{
			return _devicesManager.GetInterfaces().Select(d => (IControllerInfo) new ManagedControllerInfo(d)).ToArray();
		}

		/// <summary>
		/// A snapshot of one controller.
		/// </summary>
		private sealed class ManagedControllerInfo : IControllerInfo
		{
			public ManagedControllerInfo(IManagedInterface controller)
			{
				var liveController = controller.LiveDevice as IManagedENetInterface;
				var remoteDevice   = liveController?.Device;

				IsInProject   = controller.IsShowElement;
				IsOnline      = controller.IsOnline;
				IsAvailable   = controller.IsAvailable;
				IpAddress     = remoteDevice?.IpAddress;
				ConnectedTo   = remoteDevice?.DiscoveryDevice.Port.IpAddress;
				MacAddress    = remoteDevice?.Mac;
				LiveName      = controller.LiveDevice?.Name;
				DisplayName   = controller.DisplayName;
				Type          = controller.SystemDevice?.Type?.DisplayName ?? liveController?.ENetDeviceType.ToString();
				Manufacturer  = controller.SystemDevice?.Type?.Manufacturer;
				Id            = controller.SystemDevice?.ID ?? Guid.Empty;
				if (remoteDevice?.DeviceConfiguration is ENet2DeviceConfigurationLegacy configuration)
					FirmwareVersion = configuration.GetPropertyValue(ENet2DeviceConfigurationLegacy.SoftwareVersionProperty).ToString();
			}

			public bool IsInProject { get; }
			public bool IsOnline { get; }
			public bool IsAvailable { get; }
			public bool? IsInBootLoader => null;
			public bool IsUpdateAvailable => false;
			public bool IsCriticalUpdateAvailable => false;
			public IPAddress IpAddress { get; }
			public IPAddress ConnectedTo { get; }
			public PhysicalAddress MacAddress { get; }
			public string LiveName { get; }
			public string DisplayName { get; }
			public string Type { get; }
			public string Manufacturer { get; }
			public string FirmwareVersion { get; }
			public Guid Id { get; }
			public ISensorInfo[] Sensors => new ISensorInfo[0];
		}
	}
}
