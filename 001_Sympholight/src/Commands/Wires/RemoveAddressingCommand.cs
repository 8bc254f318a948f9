/*
 * Clears the DMX slave start address and bus connection of each listed device as one undoable
 * command. ExecuteCore stores each device's old address and bus ID in arrays that line up with the
 * device list by index, then clears both values. UnExecuteCore reads those arrays back by the same
 * index, so it relies on ExecuteCore having run first.
 */
using System;
using SympholightCore.ShowManagement;
using System.Collections.Generic;

using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;

namespace Sympholight.Commands.Wires
{
    public class RemoveAddressingCommand : AbstractCommand
    {
        /// <summary>
        /// Copied in the constructor, so later changes to the caller's sequence do not change which
        /// devices are cleared or restored.
        /// </summary>
        readonly List<Guid> _devices;
        private readonly ISystemModel _model;
        /// <summary>
        /// Matches _devices by index and is rebuilt on each execute; a device with no sole slave
        /// interface keeps 0 here and Guid.Empty in _oldBuses.
        /// </summary>
        private int[] _oldAddresses;
        private Guid[] _oldBuses;

        public RemoveAddressingCommand(IEnumerable<Guid> devices, ISystemModel systemModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._devices = new List<Guid>(devices);
            _model = systemModel;
        }

        protected override void ExecuteCore()
        {
            _oldAddresses = new int[_devices.Count];
            _oldBuses = new Guid[_devices.Count];

            for (int i = 0; i < _devices.Count; ++i)
            {
                Guid deviceId = _devices[i];
                // A missing device and a device with no sole slave interface both give null, and
                // that device is then skipped in both execute and undo.
                IBusInterface slaveInterface = _model.GetDevice(deviceId)?.FindSoleInterface(DmxSlaveBusInterface.Type);

                if (slaveInterface != null)
                {
                    // cache old values
                    _oldAddresses[i] = slaveInterface.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress);
                    // An interface with no bus connection stores Guid.Empty.
                    _oldBuses[i] = slaveInterface.BusConnection?.Bus?.ID ?? Guid.Empty;

                    //Set values
                    slaveInterface.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, 0);
                    // The connection object is not kept; undo looks the bus up again by its cached
                    // ID.
                    slaveInterface.BusConnection = null;
                }
            }
        }

        protected override void UnExecuteCore()
        {
            for (int i = 0; i < _devices.Count; ++i)
            {
                Guid deviceId = _devices[i];
                IBusInterface slaveInterface = _model.GetDevice(deviceId)?.FindSoleInterface(DmxSlaveBusInterface.Type);

                if (slaveInterface != null)
                {
                    //Set values
                    slaveInterface.SetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress, _oldAddresses[i]);
                    IBus oldBus = _model.GetBus(_oldBuses[i]);
                    // Reconnects through the bus's slave role; if no bus is found for the cached
                    // ID, the connection stays null.
                    slaveInterface.BusConnection = oldBus?.GetRole(DmxBus.SlaveRole);
                }
            }
        }

        /// <summary>
        /// Both checks only need a non-empty device list and do not look at whether any device has
        /// a slave interface.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            if (_devices != null)
                return _devices.Count > 0;
            else
                return false;
        }

        protected override bool CoreCanUnExecute()
        {
            if (_devices != null)
                return _devices.Count > 0;
            else
                return false;
        }
    }
}
