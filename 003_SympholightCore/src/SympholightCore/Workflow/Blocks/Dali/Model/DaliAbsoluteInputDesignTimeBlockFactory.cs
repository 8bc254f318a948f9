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
    /// Offers an absolute input block for each DALI input device of the given types in the show.
    /// </summary>
    internal sealed class DaliAbsoluteInputDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "DALI",
            "DaliAbsoluteInput",
            95, 22,
            string.Empty, "DaliAbsoluteInput",
            true, true, false);

        public DaliAbsoluteInputDesignTimeBlockFactory(
            IDevicesManager devicesManager,
            WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(DaliAbsoluteInputBlockType.BlockType, devicesManager, deviceModelProvider, deviceTypes, model, synchronizationTarget, hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string target, double modelX, double modelY,
            Guid registrationModelIdentifier, Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new DaliAbsoluteInputDesignTimeBlock(model, target, modelX, modelY, registrationModelIdentifier, cloningToken, scheduleMode, id);
        }
    }
}
