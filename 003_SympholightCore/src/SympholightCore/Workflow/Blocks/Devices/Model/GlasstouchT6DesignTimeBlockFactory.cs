using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Devices.Model
{
    /// <summary>
    /// Offers the show's GlassTouch T6 panels (the device types CoreLifetimeManager names) as
    /// targets of the GlassTouch T6 block and creates its design-time blocks, as the T6R block's
    /// factory does.
    /// </summary>
    internal sealed class GlasstouchT6DesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("Utilities", "Touch Panel", 100, 18, string.Empty, "Blocks", true, true, false);

        public GlasstouchT6DesignTimeBlockFactory(IDevicesManager devicesManager, WorkflowModelReferenceObserver workflowModelObserver, IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel owner, ISynchronizationTarget synchronizationTarget)
            : base(GlassTouchT6Block.Type, devicesManager, workflowModelObserver, deviceTypes, owner, synchronizationTarget, Hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new A.GlassTouchT6DesignTimeBlock(model, targetId, GetLiveDeviceIdentifier(targetId), x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }

        /// <summary>
        /// The identifier of the live device (the panel found on the bus) behind the show's device
        /// <paramref name="targetId"/> names, or null while no live device is matched to it.
        /// </summary>
        private string GetLiveDeviceIdentifier(string targetId)
        {
            Guid id;
            IManagedDevice device = Guid.TryParse(targetId, out id) && DevicesManager != null
                ? DevicesManager.GetAllDevicesInShow().FirstOrDefault(d => d.SystemDeviceID == id)
                : null;
            return device?.LiveDevice?.GetIdentifierString();
        }
    }
}
