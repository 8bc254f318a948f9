// The DmxDevice block's runtime side (its design-time side is Model/DmxDeviceDesignTimeBlock, which gives
// the channel ports and their DMX port/offset properties): the DMX-in device switch block: it follows
// the target device and takes the DMX frames its controller receives.
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Devices.Engine
{
    internal sealed class DmxDeviceRuntimeBlockFactory : AbstractPhysicalDeviceSwitchRuntimeBlockFactory<IDmxInterface>
    {
        public DmxDeviceRuntimeBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeParentModel, FunctionalInterfaceProvider functionalInterfaceProvider, IDmxInterfaceRepository functionalInterfaceRepository)
            : base(Model.DmxDeviceDesignTimeBlock.Type, devicesManager, designTimeParentModel, functionalInterfaceProvider, functionalInterfaceRepository)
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
            return new DmxInDeviceSwitchRuntimeBlock(workflowModel, initializationTarget, ManufacturedType, this.m_devicesManager, this.m_functionalInterfaceProvider, this.m_functionalInterfaceRepository, blockId, configuration, scheduleMode, parentId, targetId);
        }
    }
}
