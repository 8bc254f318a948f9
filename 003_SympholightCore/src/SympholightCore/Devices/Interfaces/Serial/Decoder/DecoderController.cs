/*
 * Supplies the shared serial device manager with the encoder block type and a decoder hierarchy
 * entry under the serial blocks, and builds each new block as a DmxEncoderBlock for a device.
 * Block creation gathers the device's RS-232 and RS-485 master bus interfaces, in the order the
 * device lists them, and hands them to the block along with the device types and placement values.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.SharedMemory;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Devices.Interfaces.Serial.Protocols.Encoder;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Devices.Interfaces.Serial.Decoder
{
    /// <summary>
    /// Aggregate management class which initializes serial encoder block types residing in a <see cref="ISystemDevice"/>.
    /// </summary>
    internal sealed class DecoderController : SerialDeviceManager
    {
        /// <summary>
        /// Passes the encoder block type and the static decoder hierarchy element to the base
        /// manager; no per-instance state is kept here.
        /// </summary>
        public DecoderController(IDevicesManager devicesManager, ISharedMemoryManager sharedMemoryManager, IEnumerable<ISystemDeviceType> systemDeviceTypes, IDesignTimeWorkflowModel owningWorkflowModel, ISynchronizationTarget synchronizationTarget) :
            base(DmxEncoderController.BlockType, devicesManager, sharedMemoryManager, systemDeviceTypes, owningWorkflowModel, synchronizationTarget, parentElement)
        {
        }

        private static readonly HierarchyElement parentElement = new HierarchyElement(
            "BlockParent_Decoders",
            TorverexFrameworkStrings.WorkflowBuilder_Blocks_Serial,
            110,
            8,
            String.Empty,
            TorverexFrameworkStrings.SelectableElement_Image_Decoder,
            true,
            true,
            false);

        protected override IDesignTimeBlock CreateDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, string deviceUniqueId, double x, double y, Guid workflowId, Guid rootId, WorkflowScheduleModes scheduleMode, Guid scheduleModePeriodId)
        {
            int z;
            IList<IBusInterface> serialBusInterfaces = new List<IBusInterface>();
            ISystemDevice device = GetSystemDevice(deviceUniqueId);
            // When the device id resolves to no device, the list stays empty and the block is
            // still created, just with no serial interfaces.
            if (device != null)
            {
                for (z = 0; z < device.BusInterfaces.Count; z++)
                {
                    IBusInterface be = device.BusInterfaces[z];
                    // Only these two interface types are kept; every other bus interface on the
                    // device is ignored, and matches are appended in the device's own order.
                    if (be.Type == Torverex.Devices.Interfaces.Serial.Topology.SerialRs232BusInterface.Type)
                    {
                        serialBusInterfaces.Add(be);
                    }
                    else if (be.Type == Torverex.Devices.Interfaces.Serial.Topology.SerialRs485MasterBusInterface.Type)
                    {
                        serialBusInterfaces.Add(be);
                    }

                }
            }

            // The block receives this controller as its manager, so it can look up bus interfaces
            // again when its target changes.
            return new DmxEncoderBlock(workflowModel, deviceUniqueId, GetDeviceTypes(deviceUniqueId), this, serialBusInterfaces, x, y, workflowId, rootId, scheduleMode, scheduleModePeriodId);

        }
    }
}
