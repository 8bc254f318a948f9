// The DigitalInputDevice block's runtime side (its design-time side is Model/DigitalInputDeviceDesignTimeBlock,
// which gives the "Input N" ports): the digital input device switch block: it follows the target device and sets its "Input N" ports from the device's digital inputs.
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Devices.Engine
{
    internal sealed class DigitalInputRuntimeBlockFactory : AbstractPhysicalDeviceSwitchRuntimeBlockFactory<IDigitalInputInterface>
    {
        /// <summary>
        /// Makes the runtime blocks of the block type the design-time factory registers
        /// (DigitalInputDevice).
        /// </summary>
        public DigitalInputRuntimeBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeParentModel, FunctionalInterfaceProvider functionalInterfaceProvider, IDigitalInputInterfaceRepository functionalInterfaceRepository)
            : base(Model.DigitalInputDeviceDesignTimeBlock.Type, devicesManager, designTimeParentModel, functionalInterfaceProvider, functionalInterfaceRepository)
        {
        }

        /// <summary>
        /// The block targets the device named by its design-time block's TargetId (a device id);
        /// null when the design-time block is not found.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            var designTimeBlock = this.m_designTimeParentModel.FindBlockByBlockId(blockId);
            if (designTimeBlock == null)
            {
                return null;
            }

            var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
            return new DigitalInputDeviceSwitchRuntimeBlock(workflowModel, initializationTarget, ManufacturedType, this.m_devicesManager, this.m_functionalInterfaceProvider, this.m_functionalInterfaceRepository, blockId, configuration, scheduleMode, parentId, targetId);
        }
    }
}
