/*
 * Target-based factory for the DALI group target block. It passes the block type, device manager,
 * SAM controller, supported device types, design-time model, synchronization target and a fixed
 * hierarchy entry to AbstractTargetBlockFactory. It supplies only the step that creates a
 * DaliGroupTargetDesignTimeBlock.
 */
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliGroupTargetBlockFactory : AbstractTargetBlockFactory
    {
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            DaliResources.HierarchyName,
            DaliResources.MenuTabGroupsAndGeneric,
            90,
            3,
            string.Empty,
            DaliResources.add200,
            true,
            true,
            false);

        public DaliGroupTargetBlockFactory(IDevicesManager devicesManager, SAM subEngineController, IEnumerable<ISystemDeviceType> supportedDeviceTypes, IDesignTimeWorkflowModel designTimeWorkflowModel, ISynchronizationTarget syncTarget)
            : base(DaliGroupTargetBlockDescriptors.BlockType, devicesManager, subEngineController, supportedDeviceTypes, designTimeWorkflowModel, syncTarget, Hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateDesignTimeBlockInstance(IDesignTimeWorkflowModel designTimeWorkflowModel, string blockName, double x, double y, Guid blockId, Guid mastertBlockId, WorkflowScheduleModes scheduleMode, Guid propertyScopeId)
        {
            // The block name is used twice: as the block's own name, and through
            // GetTargetDisplayName as the value that the design-time block's constructor receives
            // as targetId.
            return new DaliGroupTargetDesignTimeBlock(designTimeWorkflowModel, blockName, GetTargetDisplayName(blockName), x, y, blockId,
                mastertBlockId, scheduleMode, propertyScopeId);
        }
    }
}
