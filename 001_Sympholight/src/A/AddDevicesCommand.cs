/*
 * Adds a set of managed devices to the show and keeps enough state to undo and redo that addition.
 * The first ExecuteCore works from the live device objects: it adds each one to the show under its
 * matching id, assigns universes to its ports, and saves the devices into persistent form. It then
 * drops the live list, so every later ExecuteCore (a redo) rebuilds the devices from that saved
 * form instead. UnExecuteCore removes the saved devices and the buses that the most recent run
 * created, so it relies on ExecuteCore having run first.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.Commands;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace A
{
	internal sealed class AddDevicesCommand : AbstractCommand
	{
		// Constructor.

		public AddDevicesCommand(IList<IManagedDevice> devices, ISystemModel systemModel, CommandManager.FocusDelegate focusDelegate = null) : base(focusDelegate)
		{
			if (devices == null)
				throw new ArgumentNullException(MF.IQ(282374));
			this._devices = devices;
			_deviceIds = new List<Guid>();
			// The loop's start and step come from OF.IQ. ExecuteCore reads _deviceIds[i] for every
			// device index, so this list must hold at least as many ids as there are devices.
			for (int num = OF.IQ(95255); num < this._devices.Count; num += OF.IQ(95259))
				_deviceIds.Add(Guid.NewGuid());
			this._systemModel = systemModel;
			_busIds = new List<Guid>();
		}

		// Constructor.

		public AddDevicesCommand(IList<IManagedDevice> devices, IList<Guid> ids, ISystemModel systemModel, CommandManager.FocusDelegate focusDelegate = null) : this(devices, systemModel, focusDelegate)
		{
			if (devices == null)
				throw new ArgumentNullException(MF.IQ(282374));
			if (ids == null || ids.Count != devices.Count)
				throw new ArgumentException(MF.IQ(282389));
			this._devices = devices;
			// The caller's ids replace the ones generated by the chained constructor, so a caller
			// can supply fixed device ids.
			this._deviceIds = ids;
			this._systemModel = systemModel;
			this._busIds = new List<Guid>();
		}

		protected override void ExecuteCore()
		{
			int universeIndex = OF.IQ(95195);
			// Cleared on each run, so after a redo UnExecuteCore deletes only the buses created by
			// that run.
			this._busIds.Clear();
			if (this._devices != null)
			{
				for (int i = 0; i < this._devices.Count; i++)
				{
					IManagedDevice imanagedDevice = this._devices[i];
					imanagedDevice.AddToShow(this._deviceIds[i]);
					// universeIndex is passed by ref, so each device continues from where the
					// previous device's assignment stopped.
					foreach (IBus ibus in SystemDeviceExpansion.AssignUniversesToPorts(imanagedDevice.SystemDevice, ref universeIndex))
					{
						this._busIds.Add(ibus.ID);
					}
				}
				List<ISystemDevice> list = new List<ISystemDevice>();
				foreach (IManagedDevice imanagedDevice2 in this._devices)
				{
					list.Add(imanagedDevice2.SystemDevice);
				}
				this._persistentDevices = PersistentModelWriter.SaveDevices(list);
				// Setting this to null makes every later ExecuteCore take the reload branch below.
				this._devices = null;
				return;
			}
			if (this._persistentDevices != null)
			{
				PersistentModelReader persistentModelReader = new PersistentModelReader(this._systemModel);
				persistentModelReader.LoadDevicesFromPersistentModel(this._persistentDevices);
				for (int j = OF.IQ(95215); j < this._persistentDevices.Count; j += OF.IQ(95227))
				{
					foreach (IBus ibus2 in SystemDeviceExpansion.AssignUniversesToPorts(this._systemModel.GetDevice(this._persistentDevices[j].ID), ref universeIndex))
					{
						this._busIds.Add(ibus2.ID);
					}
				}
			}
		}

		protected override void UnExecuteCore()
		{
			foreach (PersistentSystemModelDevice persistentSystemModelDevice in this._persistentDevices)
			{
				this._systemModel.Delete(this._systemModel.GetDevice(persistentSystemModelDevice.ID));
			}
			// Matching buses are gathered first and deleted afterwards, so no bus is removed while
			// Busses is being enumerated. An id with no matching bus is skipped.
			List<IBus> list = new List<IBus>();
			for (int i = 0; i < this._busIds.Count; i++)
			{
				foreach (IBus ibus in this._systemModel.Busses)
				{
					if (ibus.ID == this._busIds[i])
					{
						list.Add(ibus);
						break;
					}
				}
			}
			for (int j = 0; j < list.Count; j++)
			{
				this._systemModel.Delete(list[j]);
			}
		}

		private readonly ISystemModel _systemModel;

		private IList<IManagedDevice> _devices;

		private readonly IList<Guid> _deviceIds;

		private List<PersistentSystemModelDevice> _persistentDevices;

		private readonly List<Guid> _busIds;
	}
}
