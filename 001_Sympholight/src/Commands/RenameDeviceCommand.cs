using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Sympholight.Commands
{
	/// <summary>
	/// Renames a device of the device tree; undo gives it back its former name. A device of the
	/// show is found again by its system device, so the command still applies after the managed
	/// device was re-created.
	/// </summary>
	internal sealed class RenameDeviceCommand : AbstractCommand
	{
		private readonly IManagedDevice device;
		private readonly string oldName;
		private readonly string newName;
		private readonly ISystemModel systemModel;
		private readonly IDevicesManager devicesManager;

		public RenameDeviceCommand(IManagedDevice device, string oldName, string newName, ISystemModel systemModel, IDevicesManager devicesManager, CommandManager.FocusDelegate focus = null)
			: base(focus)
		{
			this.device = device;
			this.oldName = oldName;
			this.newName = newName;
			this.systemModel = systemModel;
			this.devicesManager = devicesManager;
		}

		protected override void ExecuteCore() => CurrentDevice().DisplayName = newName;

		protected override void UnExecuteCore() => CurrentDevice().DisplayName = oldName;

		private IManagedDevice CurrentDevice()
		{
			var systemDevice = device.SystemDevice != null ? systemModel?.GetDevice(device.SystemDevice.ID) : null;
			return (systemDevice != null ? devicesManager?.GetManagedDevice(systemDevice) : null) ?? device;
		}
	}
}
