/*
 * Declares an abstract device block manager that adds no members of its own to
 * SympholightDevicesBlockManager. Its only constructor is internal and forwards every argument
 * unchanged to the base class: the block type, device and resource managers, accepted device
 * types, parent workflow, synchronization target and visual hierarchy.
 */
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks
{
    using Torverex.Contracts.Internal.Threading;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.DeviceManagement;
    using SympholightCore.Workflow.Model;

    internal abstract class DeviceBlockManagerBase : SympholightDevicesBlockManager
    {
        internal DeviceBlockManagerBase(IBlockType blockType,
                                        DevicesManager devicesManager,
                                        ResourceAllocationManager resourceManager,
                                        IEnumerable<SystemDeviceType> deviceTypes,
                                        IDesignTimeWorkflowModel parentWorkflow,
                                        ISynchronizationTarget callThreadSynchronizationTarget,
                                        HierarchyElement visualHierarchy)
            : base(blockType,
                   devicesManager,
                   resourceManager,
                   deviceTypes,
                   parentWorkflow,
                   callThreadSynchronizationTarget,
                   visualHierarchy)
        {
        }
    }
}
