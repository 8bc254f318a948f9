using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    /// <summary>
    /// Offers an occupancy sensor block for each DALI occupancy sensor of the given types (OSM PIR
    /// sensors and standard occupancy sensors) in the show.
    /// </summary>
    internal sealed class DaliOccupancySensorDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "DALI",
            "DaliOccupancySensor",
            95, 20,
            string.Empty, "DaliOccupancySensor",
            true, true, false);

        public DaliOccupancySensorDesignTimeBlockFactory(
            IDevicesManager devicesManager,
            WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(DaliInputOccupancySensorBlock.RealBlockType, devicesManager, deviceModelProvider, deviceTypes, model, synchronizationTarget, hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string target, double modelX, double modelY,
            Guid registrationModelIdentifier, Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new DaliInputOccupancySensorBlockType(model, target, modelX, modelY, registrationModelIdentifier, cloningToken, scheduleMode, id);
        }
    }
}
