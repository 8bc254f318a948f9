/*
 * Removes the system devices behind a set of managed devices from the system model, undoably and
 * redoably. The first execute takes the system devices from the managed devices; it then
 * serializes them, records for each bus interface the ID of its connected bus, deletes the devices
 * and drops the managed-device list, so every later execute finds the devices again by the IDs in
 * the serialized copy. Undo loads the serialized devices back and reconnects their interfaces.
 * devicesPersistent and busInterfaces are refreshed on every execute and read by undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.Common;
using Sympholight.Common.Utils;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace Sympholight.Commands.Devices
{
    internal sealed class RemoveDeviceCommand : AbstractCommand
    {
        #region Private Fields

        private readonly ISystemModel systemModel;
        /// <summary>
        /// Non-null only until the first execute finishes; its null state switches execute to the
        /// ID-based path used for redo.
        /// </summary>
        private IList<IManagedDevice> devices;
        private List<PersistentSystemModelDevice> devicesPersistent;
        /// <summary>
        /// One array per serialized device, one GUID per bus interface in interface order;
        /// Guid.Empty marks an interface with no bus.
        /// </summary>
        private IList<Guid[]> busInterfaces;

        #endregion Private Fields

        #region Constructor

        public RemoveDeviceCommand(IList<IManagedDevice> devices, ISystemModel model, CommandManager.FocusDelegate focus = null)
            : base(focus)
        {
            this.systemModel = model;
            this.devices = devices;
        }

        #endregion Constructor

        #region AbstractCommand Members

        protected override void ExecuteCore()
        {
            using (new MouseWaitCursor())
            {
                // Save devices
                var sysDevices = new List<ISystemDevice>();
                if (devices != null)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {
                        // Null managed devices and those without a system device are skipped.
                        var sysDevice = devices[i]?.SystemDevice;
                        if (sysDevice != null)
                        {
                            sysDevices.Add(sysDevice);
                        }
                    }
                }
                else
                {
                    // This branch runs on redo and relies on devicesPersistent from the previous
                    // execute; devices already gone from the model are skipped.
                    foreach (var device in devicesPersistent)
                    {
                        var sysDevice = systemModel.GetDevice(device.ID);
                        if (sysDevice != null)
                        {
                            sysDevices.Add(sysDevice);
                        }
                    }
                }

                // serialize devices
                this.devicesPersistent = PersistentModelWriter.SaveDevices(sysDevices);

                // save bus conections
                busInterfaces = new List<Guid[]>();
                for (int i = 0; i < sysDevices.Count; i++)
                {
                    var sysDevice = sysDevices[i];
                    List<Guid> guids = new List<Guid>();
                    for (int j = 0; j < sysDevice.BusInterfaces.Count; j++)
                    {
                        var interfac = sysDevice.BusInterfaces[j];
                        // E.g. a device with two interfaces, only the second connected, records {
                        // Guid.Empty, busId }.
                        guids.Add(interfac.BusConnection?.Bus != null ? interfac.BusConnection.Bus.ID : Guid.Empty);
                    }

                    // Undo pairs busInterfaces[i] with devicesPersistent[i] by index, so the order
                    // of entries is what links them.
                    busInterfaces.Add(guids.ToArray());
                }

                if (devices != null)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {
                        // The first run removes the managed devices' system devices; redo deletes
                        // directly from the model.
                        if (devices[i]?.SystemDevice != null)
                            this.systemModel.Delete(devices[i].SystemDevice);
                    }
                }
                else
                {
                    foreach (var device in sysDevices)
                    {
                        this.systemModel.Delete(device);
                    }
                }

                // Dropping the managed devices makes every later execute take the ID-based branch.
                devices = null;
            }
        }

        protected override void UnExecuteCore()
        {
            using (new MouseWaitCursor())
            {
                // Undo reads the serialized devices back, then reconnects each interface to the
                // bus recorded for it by the execute (Guid.Empty: none), in the same order.
                var reader = new PersistentModelReader(systemModel);
                reader.LoadDevicesFromPersistentModel(devicesPersistent);
                // Both bounds guard against lists of different length; surplus entries on either
                // side are ignored.
                for (int i = 0; i < devicesPersistent.Count && i < busInterfaces.Count; i++)
                {
                    var sysDevice = systemModel.GetDevice(devicesPersistent[i].ID);
                    if (sysDevice == null)
                    {
                        continue;
                    }

                    var guids = busInterfaces[i];
                    for (int j = 0; j < guids.Length && j < sysDevice.BusInterfaces.Count; j++)
                    {
                        // A bus no longer in the model leaves the interface unconnected.
                        var bus = guids[j] == Guid.Empty ? null : systemModel.GetBus(guids[j]);
                        if (bus != null)
                        {
                            var busInterface = sysDevice.BusInterfaces[j];
                            // The connection is created from the interface's own role towards the
                            // bus.
                            busInterface.BusConnection = busInterface.GetEBusRoleOnInterface(bus);
                        }
                    }
                }
            }
        }

        #endregion AbstractCommand Members
    }
}
