/*
 * Renames a device and can undo the rename, looking the device up by its system id each time
 * rather than holding the device object.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.Commands;

namespace A
{
	/// <summary>Provides a command for changing the display name of a device.</summary>
	internal sealed class ChangeDeviceDisplayNameCommand : AbstractCommand
	{
		public ChangeDeviceDisplayNameCommand(IManagedDevice managedDevice, string oldName, string newName, ISystemModel systemModel, IDevicesManager devicesManager, CommandManager.FocusDelegate focus) : base(focus)
		{
			this._devicesManager = devicesManager;
			this._systemModel = systemModel;
			// Only the id is kept, so each execute or undo resolves whatever device object the
			// model currently holds for it.
			this._systemDeviceId = managedDevice.SystemDeviceID;
			this._oldName = oldName;
			this._newName = newName;
		}

		protected override void ExecuteCore()
		{
			this.SetDisplayName(this._newName);
		}

		protected override void UnExecuteCore()
		{
			this.SetDisplayName(this._oldName);
		}

		/// <summary>
		/// Does nothing if the model no longer has the device, or if the devices manager has no
		/// managed device for it.
		/// </summary>
		private void SetDisplayName(string name)
		{
			ISystemDevice device = this._systemModel.GetDevice(this._systemDeviceId);
			if (device != null)
			{
				IManagedDevice managedDevice = this._devicesManager.GetManagedDevice(device);
				if (managedDevice != null)
				{
					managedDevice.DisplayName = name;
				}
			}
		}

		private readonly ISystemModel _systemModel;

		private readonly IDevicesManager _devicesManager;

		private readonly Guid _systemDeviceId;

		private readonly string _oldName;

		private readonly string _newName;
	}
}
