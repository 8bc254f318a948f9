using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Devices.Model
{
    /// <summary>
    /// Offers the show's DMX input devices (the device types CoreLifetimeManager names) as targets
    /// of the DmxDevice block and creates its design-time blocks.
    /// </summary>
    internal sealed class DmxDeviceDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("Devices", "DMX Device", 100, 11, string.Empty, "DmxDevice", true, true, false);

        public DmxDeviceDesignTimeBlockFactory(IDevicesManager devicesManager, WorkflowModelReferenceObserver workflowModelObserver, IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel owner, ISynchronizationTarget synchronizationTarget)
            : base(DmxDeviceDesignTimeBlock.Type, devicesManager, workflowModelObserver, deviceTypes, owner, synchronizationTarget, Hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new DmxDeviceDesignTimeBlock(model, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
