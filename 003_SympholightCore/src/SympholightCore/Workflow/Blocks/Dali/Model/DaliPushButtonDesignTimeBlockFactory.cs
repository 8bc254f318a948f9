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
    /// Offers a push-button block for each DALI input device of the given types (OSM buttons and
    /// standard push buttons) in the show.
    /// </summary>
    internal sealed class DaliPushButtonDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "DALI",
            "DaliPushButton",
            95, 20,
            string.Empty, "DaliPushButton",
            true, true, false);

        public DaliPushButtonDesignTimeBlockFactory(
            IDevicesManager devicesManager,
            WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(DaliPushButtonBlockType.BlockType, devicesManager, deviceModelProvider, deviceTypes, model, synchronizationTarget, hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string target, double modelX, double modelY,
            Guid registrationModelIdentifier, Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new DaliPushButtonDesignTimeBlock(model, target, modelX, modelY, registrationModelIdentifier, cloningToken, scheduleMode, id);
        }
    }
}
