/*
 * Connects a device's bus interface to a bus and can undo by reconnecting it to the bus it had
 * before. Everything is stored as ids or names and resolved against the system model on each run.
 * The interface is named either by a bus interface type, resolved on the first execute, or by an
 * existing interface whose name is captured at construction.
 */
using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.Common.Utils;

namespace Sympholight.Commands.Devices
{
	/// <summary>Provides a command for connecting a bus interface.</summary>
	public class ConnectBusInterfaceCommand : AbstractCommand
	{
		public ConnectBusInterfaceCommand(ISystemModel systemModel, Torverex.Devices.Contracts.Internal.Configuration.Types.IBusInterfaceType type, Guid deviceId, Guid busId, CommandManager.FocusDelegate focus) : base(focus)
		{
			this._systemModel = systemModel;
			this._busInterfaceType = type;
			this._busId = busId;
			this._deviceId = deviceId;
		}

		/// <summary>
		/// This constructor leaves _busInterfaceType unset, so ExecuteCore's name resolution must
		/// not run; it is skipped because _busInterfaceName is already set here.
		/// </summary>
		public ConnectBusInterfaceCommand(IBusInterface busInterface, Guid busId, CommandManager.FocusDelegate focus) : base(focus)
		{
			this._systemModel = busInterface.Device.Model;
			this._deviceId = busInterface.Device.ID;
			this._busId = busId;
			this._busInterfaceName = busInterface.Descriptor.Name;
		}

		public override string GetUndoDescription()
		{
			return A.MF.IQ(282762);
		}

		public override string GetRedoDescription()
		{
			return A.MF.IQ(282803);
		}

		protected override void ExecuteCore()
		{
			ISystemDevice device = this._systemModel.GetDevice(this._deviceId);
			if (this._busInterfaceName == null)
			{
				// Resolved once and kept, so later runs and undo use the same interface name.
				this._busInterfaceName = device.FindBusInterface(this._busInterfaceType.Name).Descriptor.Name;
			}
			IBusInterface busInterface = device.FindBusInterface(this._busInterfaceName);
			IBus bus = this._systemModel.GetBus(this._busId);
			IBusRole busRole = busInterface.GetEBusRoleOnInterface(bus);
			// The previous bus is recorded only when the interface is connected. Otherwise
			// _previousBusId keeps whatever value it already had, which is the default Guid if it
			// was never set.
			if (busInterface.BusConnection != null)
			{
				this._previousBusId = busInterface.BusConnection.Bus.ID;
			}
			busInterface.BusConnection = busRole;
		}

		protected override void UnExecuteCore()
		{
			IBusInterface busInterface = this._systemModel.GetDevice(this._deviceId).FindBusInterface(this._busInterfaceName);
			IBus bus = this._systemModel.GetBus(this._previousBusId);
			// Undo finds the role for the previous bus on the interface again rather than reusing
			// a stored role object.
			IBusRole role = busInterface.GetEBusRoleOnInterface(bus);
			busInterface.BusConnection = role;
		}

		private readonly Torverex.Devices.Contracts.Internal.Configuration.ISystemModel _systemModel;

		private readonly Guid _deviceId;

		private readonly Guid _busId;

		private string _busInterfaceName;

		private readonly Torverex.Devices.Contracts.Internal.Configuration.Types.IBusInterfaceType _busInterfaceType;

		private Guid _previousBusId;
	}
}
