/*
 * Supplies the serial value-block variant of the keypad block to the designer, registered under
 * KeypadLightingBlock's type with its own hierarchy entry. On block creation it collects the
 * system device's RS-232 and RS-485 bus interfaces in device order. It passes them to a
 * KeypadLightingDesignTime block bound to the target for the system id.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Configuration
{
    internal sealed class KeypadLightingValueBlockProvider : TargetBasedProvider
    {
        public KeypadLightingValueBlockProvider(DevicesManager deviceManager,
            KeypadLightingBusInterfaceDescriptor tbid,
            IEnumerable<Torverex.Devices.Configuration.SystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(KeypadLightingBlock.BlockTypeInstance, deviceManager, tbid, deviceTypes, model,
                synchronizationTarget, BlockHierarchy)
        {
        }

        /// <summary>
        /// Shares its category, title and identifier string with the relay provider's entry, but
        /// uses different numeric values.
        /// </summary>
        private static readonly HierarchyElement BlockHierarchy = new HierarchyElement(
            "Input / Output",
            "Keypad LED and Button Control",
            110,
            8,
            string.Empty,
            "54B337BF-A89D-4A87-84ED-F314F74EA02A",
            true, true, false);

        protected override IDesignTimeBlock CreateDesignTimeBlock(
            IDesignTimeWorkflowModel model,
            string systemId,
            double x,
            double y,
            Guid blockId,
            Guid targetId,
            WorkflowScheduleModes scheduleMode,
            Guid initialState)
        {
            List<Torverex.Devices.Configuration.BusInterface> busInterfaces
                = new List<Torverex.Devices.Configuration.BusInterface>();

            // The lookup returns the system device for this id; when it is null, the block is
            // created with an empty interface list.
            Torverex.Devices.Configuration.ISystemDevice systemDevice = GetTargetBusInterface(systemId);
            if (systemDevice != null)
            {
                for (var i = 0; i < systemDevice.BusInterfaces.Count; i++)
                {
                    Torverex.Devices.Configuration.BusInterface busInterface = systemDevice.BusInterfaces[i];
                    // Only the two serial bus types are kept; interfaces of any other type are
                    // skipped.
                    if (busInterface.Type == Torverex.Devices.Interfaces.Serial.Topology.SerialRs232BusInterface.Type)
                    {
                        busInterfaces.Add(busInterface);
                    }
                    else if (busInterface.Type == Torverex.Devices.Interfaces.Serial.Topology.SerialRs485BusInterface.Type)
                    {
                        busInterfaces.Add(busInterface);
                    }
                }
            }

            return new KeypadLightingDesignTime(model, systemId, GetTargetBySystemId(systemId), this, busInterfaces, x, y,
                blockId, targetId, scheduleMode, initialState);
        }
    }
}
