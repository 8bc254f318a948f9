using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A DALI input device as a whole (instance 255): the parent of its instances, with the
	/// values read from its memory banks.
	/// </summary>
	public class LiveDaliInputDevice : LiveDaliDevice, ILiveDaliInputDevice
	{
		public LiveDaliInputDevice(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public string MemoryBanks { get; private set; } = string.Empty;

		public ulong Gtin { get; private set; }

		public void SetValueMemoryBanks(string memoryBanks) => MemoryBanks = memoryBanks ?? string.Empty;

		public void SetValueGtin(ulong gtin) => Gtin = gtin;
	}
}
