using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// Matches live devices outside the show to the devices of the show by name: when the show
	/// is loaded, devices enter it or are renamed, or a live device is found, a device of the show that has no
	/// live device yet gets the one live device outside the show that bears its name (the device
	/// manager checks that the types agree). A name borne by several live devices matches none.
	/// </summary>
	[SingletonService(typeof(ILiveDevicesShowTopologyObserver))]
	public sealed class LiveDevicesShowTopologyObserver : ShowTopologyObserver, ILiveDevicesShowTopologyObserver
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(LiveDevicesShowTopologyObserver));

		private readonly IDevicesManager devicesManager;

		public LiveDevicesShowTopologyObserver(ISystemModel systemModel, IDevicesManager devicesManager)
			: base(systemModel)
		{
			this.devicesManager = devicesManager ?? throw new ArgumentNullException(nameof(devicesManager));
		}

		protected override void OnActivated()
		{
			devicesManager.LiveDeviceAdded += OnLiveDeviceAdded;
		}

		protected override void OnDeactivated()
		{
			devicesManager.LiveDeviceAdded -= OnLiveDeviceAdded;
		}

		protected override void LoadFromModel(UpdateCallerType callerType)
		{
			MatchByName(Model.Devices);
		}

		protected override void OnDevicesCreated(ISystemDevice[] devices)
		{
			MatchByName(devices);
		}

		/// <summary>
		/// A device of the show renamed may now bear the name of a live device.
		/// </summary>
		protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
		{
			if (attribute.Owner is ISystemDevice device && ReferenceEquals(attribute.Descriptor, device.NameAttributeDescriptor))
				MatchByName(new[] { device });
		}

		private void OnLiveDeviceAdded(object sender, ValueEventArgs<ILiveDevice> e)
		{
			MatchByName(Model.Devices);
		}

		private void MatchByName(IEnumerable<ISystemDevice> showDevices)
		{
			var outsideShow = devicesManager.GetInterfaces().Cast<IManagedDevice>()
				.Concat(devicesManager.GetEndpointDevices())
				.Where(device => !device.IsShowElement && device.LiveDevice != null)
				.ToList();
			if (outsideShow.Count == 0)
				return;

			foreach (var showDevice in showDevices.ToArray())
			{
				if (string.IsNullOrEmpty(showDevice.Name))
					continue;

				var managed = devicesManager.GetManagedDevice(showDevice);
				if (managed == null || managed.LiveDevice != null)
					continue;

				var named = outsideShow.Where(device => device.LiveDevice.Name == showDevice.Name).ToList();
				if (named.Count != 1)
					continue;

				if (devicesManager.MatchLiveDeviceToSystemDevice(named[0], showDevice))
				{
					Log.InfoFormat("Live device {0} matched to the device of the show of that name.", showDevice.Name);
					outsideShow.Remove(named[0]);
				}
			}
		}
	}
}
