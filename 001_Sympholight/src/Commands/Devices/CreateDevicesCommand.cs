/*
 * Creates a batch of system devices of one type under GUIDs fixed in advance, and undoes that
 * creation. The constructors set the GUIDs (fresh ones, or given ones together with source devices
 * whose DALI attribute values are copied) and decide whether the work runs inside a
 * BeginUpdate/EndUpdate pair under a wait cursor. ExecuteCore collects the copyable attribute
 * values first, creates the devices, applies the values by index, then, for types with a DMX
 * master or DALI line output bus interface, has universes assigned to ports and records the
 * resulting buses. UnExecuteCore deletes the devices and those recorded buses.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Common.Utils;

namespace Sympholight.Commands.Devices
{
    public class CreateDevicesCommand : AbstractCommand
    {
        #region Private fields
        private readonly ISystemDeviceType systemDeviceType;
        private readonly ISystemModel systemModel;
        /// <summary>
        /// Fixed at construction, so each redo recreates the devices under the same GUIDs that undo
        /// deleted.
        /// </summary>
        private readonly Guid[] newDeviceGuids;
        /// <summary>
        /// Optional; entry i names the device whose attributes are copied to the device created
        /// under newDeviceGuids[i].
        /// </summary>
        private readonly Guid[] copyPropertiesFromGuids;
        /// <summary>
        /// Buses produced while assigning universes during execute; undo deletes them and empties
        /// the list so the next execute fills it afresh.
        /// </summary>
        private readonly List<IBus> usedBusses = new List<IBus>();
        private readonly bool forceUpdate;
        private string[] tags;
        #endregion

        #region Constructors
        public CreateDevicesCommand(ISystemModel systemModel, ISystemDeviceType deviceType, CommandManager.FocusDelegate focus, uint count = 1)
            : base(focus)
        {
            this.systemModel = systemModel;
            systemDeviceType = deviceType;
            // A count of zero gives an empty GUID array.
            newDeviceGuids = new Guid[count];
            for (int i = 0; i < count; i++)
            {
                newDeviceGuids[i] = Guid.NewGuid();
            }
            // When built from a count, only batches of more than one device run inside a
            // BeginUpdate/EndUpdate pair.
            forceUpdate = count > 1;
        }

        public CreateDevicesCommand(ISystemModel systemModel, ISystemDeviceType deviceType, Guid[] newDeviceGuids, Guid[] copyPropsFromGuids, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.systemModel = systemModel;
            systemDeviceType = deviceType;
            this.newDeviceGuids = newDeviceGuids;
            // The update check below depends on the type: a DALI type needs more than one GUID,
            // any other type at least one; e.g. one DALI device gives false, three give true, one
            // non-DALI device gives true.
            copyPropertiesFromGuids = copyPropsFromGuids;

            // Check if update is needed
            forceUpdate = (DaliTypes.IsDaliDeviceType(deviceType) && (this.newDeviceGuids.Length > 1)) ||
                ((this.newDeviceGuids.Length >= 1) && !DaliTypes.IsDaliDeviceType(deviceType));
        }
        #endregion

        #region ICommand overrides
        protected override void ExecuteCore()
        {
            MouseWaitCursor mouseWaitCursor = null;
            
            try
            {
                // The caller type passed to BeginUpdate and EndUpdate follows whether the device
                // type is DALI.
                var updateType = DaliTypes.IsDaliDeviceType(systemDeviceType) ? UpdateCallerType.Dali : UpdateCallerType.DataView;

                // Begin update operation for big amount of devices
                if (forceUpdate)
                {
                    // The wait cursor exists only for batched updates and is disposed in the
                    // finally block even if creation throws.
                    mouseWaitCursor = new MouseWaitCursor();

                    systemModel.BeginUpdate(updateType);
                }

                // Copy additional properties from other devices
                List<List<Tuple<IAttributeDescriptorBase, object>>> attributeValues = null;
                // Values are copied only when there is exactly one source GUID per new GUID;
                // otherwise attributeValues stays null.
                if (copyPropertiesFromGuids != null && copyPropertiesFromGuids.Length == newDeviceGuids.Length)
                {
                    attributeValues = new List<List<Tuple<IAttributeDescriptorBase, object>>>(copyPropertiesFromGuids.Length);
                    for (int i = 0; i < copyPropertiesFromGuids.Length; ++i)
                    {
                        ISystemDevice device = systemModel.GetDevice(copyPropertiesFromGuids[i]);
                        if (device == null)
                        {
                            // A null entry keeps the list aligned by index with newDeviceGuids, so
                            // source i still maps to new device i.
                            attributeValues.Add(null);
                            continue;
                        }

                        // Only copy props for DALI
                        if (!DaliTypes.IsDaliDevice(device))
                        {
                            attributeValues.Add(null);
                            continue;
                        }

                        List<Tuple<IAttributeDescriptorBase, object>> deviceProperties = new List<Tuple<IAttributeDescriptorBase, object>>();
                        attributeValues.Add(deviceProperties);

                        foreach (var attribute in device.Attributes)
                        {
                            if (attribute == null)
                            {
                                continue; // Skip null attribute
                            }

                            var descriptor = attribute.Descriptor;     // Target attribute
                            object value = attribute.GetValue();       // Source value

                            // The name attribute and null values are left out, so each new device
                            // keeps its own name.
                            if (value != null && descriptor != null &&
                                descriptor != device.NameAttributeDescriptor)
                            {
                                deviceProperties.Add(new Tuple<IAttributeDescriptorBase, object>(descriptor, value));
                            }
                        }
                    }
                }

                // Create devices
                var devices = this.systemModel.Create(systemDeviceType, newDeviceGuids);
                // The loop condition checks attributeValues, so the copy step is skipped when
                // nothing was collected; a null entry becomes an empty list, and an attribute the
                // new device lacks is skipped by the null-conditional call.
                for (int i = 0; attributeValues != null && i < devices.Length; i++)
                    foreach (var attributeValue in attributeValues[i] ?? new List<Tuple<IAttributeDescriptorBase, object>>())
                        devices[i].FindAttribute(attributeValue.Item1.Identifier)?.SetValue(attributeValue.Item2);
                
                // Only the first matching bus interface triggers assignment; the break makes
                // universes get assigned once per device.
                foreach (var ifd in systemDeviceType.BusInterfaces)
                {
                    if ((ifd.Type == Torverex.Devices.Interfaces.Dmx.Topology.DmxMasterBusInterface.Type) ||
                        (ifd.Type == Torverex.Devices.Interfaces.Dali.Topology.DaliLineOutputBusInterface.Type))
                    {
                        // One counter is shared by all new devices and passed by ref, so numbering
                        // continues from device to device instead of restarting at 1.
                        int universeId = 1;
                        foreach (var device in devices)
                        {
                            usedBusses.AddRange(SystemDeviceExpansion.AssignUniversesToPorts(device, ref universeId));
                        }

                        break;
                    }
                }

                // End update operation
                if (forceUpdate)
                {
                    // EndUpdate sits inside the try, so it runs only when everything before it
                    // succeeded.
                    this.systemModel.EndUpdate(updateType);
                }
            }
            finally
            {
                if (mouseWaitCursor != null)
                {
                    mouseWaitCursor.Dispose();
                }
            }
        }

        protected override void UnExecuteCore()
        {
            using (var mouseWaitCursor = new MouseWaitCursor())
            {
                // Devices are looked up again by GUID and missing ones filtered out, so undo
                // deletes only devices still in the model.
                systemModel.Delete(Array.FindAll(Array.ConvertAll(newDeviceGuids, systemModel.GetDevice), device => device != null));
                foreach (var bus in usedBusses)
                {
                    systemModel.Delete(bus);
                }

                usedBusses.Clear();
            }
        }
        #endregion
    }
}
