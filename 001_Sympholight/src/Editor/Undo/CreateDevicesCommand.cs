/*
 * Creates a number of system devices of one type as an undoable command, together with default bus
 * addresses for some interface types. The device ids are fixed when the command is built, so each
 * redo recreates devices with the same ids. The names assigned on the first execute are stored and
 * put back on later runs. Buses returned by the addressing step are collected so that undo can
 * delete them along with the devices.
 */
using System;
using System.Collections.Generic;
using Sympholight.Undo;
using SympholightCore.Topology;

namespace Sympholight.Editor.Undo
{
    public class CreateDevicesCommand : AbstractCommand
    {
        private readonly SystemDeviceType _deviceType;
        private readonly PatchEditor _editor;
        private readonly Guid[] _guids;
        /// <summary>
        /// Null until the first execute. After that it holds one name per guid, in the same order.
        /// </summary>
        private string[] _names;
        private List<Bus> _createdBusModels = new List<Bus>();

        /// <summary>
        /// count defaults to 1. Each device gets a new guid here, once, rather than on each
        /// execute.
        /// </summary>
        public CreateDevicesCommand(PatchEditor editor, SystemDeviceType deviceType, CommandManager.FocusDelegate focus, int count = 1)
            : base(focus)
        {
            _editor = editor;
            _deviceType = deviceType;
            _guids = new Guid[count];
            for (int i = 0; i < count; i++)
            {
                _guids[i] = Guid.NewGuid();
            }
        }

        /// <summary>
        /// The caller supplies the ids, and the array length sets how many devices are made.
        /// </summary>
        public CreateDevicesCommand(PatchEditor editor, SystemDeviceType deviceType, Guid[] guids, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            _deviceType = deviceType;
            _guids = guids;
        }

        protected override void ExecuteCore()
        {
            var devices = _editor.SystemModel.Create(_deviceType, _guids);

            // If first execution, set names (else set old names)
            if (_names == null)
            {
                _names = _editor.SetDeviceNames(_deviceType, devices);
            }
            else
            {
                for (int i = 0; i < _guids.Length; i++)
                {
                    // This assumes Create returns the devices in the same order as _guids.
                    devices[i].Name = _names[i];
                }
            }
            // check if the device is a dmx master or a dali line output and set the default address
            foreach (var bus in _deviceType.BusInterfaces)
            {
                // Only the first bus interface of a matching type triggers addressing, because of
                // the break below.
                if ((bus.Type == SympholightCore.Interfaces.DMX.Topology.DmxMasterBusInterface.Type) || (bus.Type == SympholightCore.Interfaces.Dali.Topology.DaliLineOutputBusInterface.Type))
                {
                    // The counter is passed by ref, so each device continues from where the
                    // previous one left off and the devices do not share starting addresses.
                    int addressCounter = 1;
                    foreach (var dev in devices)
                    {
                        // Each call adds its buses to the list, so the buses from every device are
                        // kept for deletion on undo.
                        _createdBusModels.AddRange(dev.SetDefAddress(ref addressCounter));
                    }
                    break;
                }
            }
        }

        protected override void UnExecuteCore()
        {
            // Devices are deleted by their fixed ids, then the extra buses. The list is cleared
            // because the next execute adds the buses again.
            _editor.SystemModel.Delete(_guids);
            foreach (var createdBus in _createdBusModels)
            {
                _editor.SystemModel.Delete(createdBus);
            }

            _createdBusModels.Clear();
        }
    }
}
