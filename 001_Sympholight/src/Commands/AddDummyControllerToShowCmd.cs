using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Sympholight.Commands
{
	/// <summary>
	/// Adds available controllers (found live, not in the show) to the show, each with a new
	/// system device; undo deletes those system devices again, redo adds them under the same ids.
	/// </summary>
	internal sealed class AddDummyControllerToShowCmd : AbstractCommand
	{
		private readonly IList<IManagedDevice> devices;
		private readonly ISystemModel systemModel;
		private readonly Dictionary<IManagedDevice, Guid> addedIds = new Dictionary<IManagedDevice, Guid>();

		public AddDummyControllerToShowCmd(IList<IManagedDevice> devices, ISystemModel systemModel, CommandManager.FocusDelegate focus = null)
			: base(focus)
		{
			this.devices = devices;
			this.systemModel = systemModel;
		}

		/// <summary>
		/// Adds the devices under the given system device ids (one per device, in step by index).
		/// </summary>
		public AddDummyControllerToShowCmd(IList<IManagedDevice> devices, IList<Guid> ids, ISystemModel systemModel, CommandManager.FocusDelegate focus = null)
			: this(devices, systemModel, focus)
		{
			for (var i = 0; i < devices.Count && i < ids.Count; i++)
				if (devices[i] != null)
					addedIds[devices[i]] = ids[i];
		}

		protected override void ExecuteCore()
		{
			foreach (var device in devices.Where(d => d != null && !d.IsShowElement))
			{
				if (!addedIds.TryGetValue(device, out var id))
					addedIds[device] = id = Guid.NewGuid();
				device.AddToShow(id);
			}
		}

		protected override void UnExecuteCore()
		{
			var added = addedIds.Values.Select(id => systemModel.GetDevice(id)).Where(d => d != null).ToArray();
			if (added.Length > 0)
				systemModel.Delete(added);
		}
	}
}
