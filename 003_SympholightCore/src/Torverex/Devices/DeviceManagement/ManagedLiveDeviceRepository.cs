using System.Collections.Generic;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.DistributedData;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// The live devices the device manager was told about, for the configured device repository
	/// to link to the configured devices of the show.
	/// </summary>
	[SingletonService(typeof(ManagedLiveDeviceRepository), typeof(DistributedRepository))]
	public sealed class ManagedLiveDeviceRepository : LiveDeviceRepository<ManagedLiveDevice>
	{
		public const int CurrentVersion = 1;

		private ILiveDevice _deviceToAdd;
		private DevicesManager _devicesManager;

		public ManagedLiveDeviceRepository(InstanceRepositoryPool instanceRepositoryPool, ConfiguredDeviceRepository configuredDeviceRepository, IEnumerable<FunctionRepository> functionRepositories)
			: base(instanceRepositoryPool, "LiveDevices", configuredDeviceRepository, functionRepositories, CurrentVersion)
		{
		}

		internal ManagedLiveDevice Add(DevicesManager devicesManager, ILiveDevice device, string type)
		{
			lock (this)
			{
				_devicesManager = devicesManager;
				_deviceToAdd    = device;
				try
				{
					return Create(type, device.GetIdentifierString());
				}
				finally
				{
					_deviceToAdd = null;
				}
			}
		}

		protected override ManagedLiveDevice Construct(string type, string identifier)
		{
			return new ManagedLiveDevice(this, type, identifier, _deviceToAdd, _devicesManager);
		}
	}
}
