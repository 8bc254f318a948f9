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
    /// Offers a generic input block for each DALI input device of the given types (standard generic
    /// inputs) in the show.
    /// </summary>
    internal sealed class DaliGenericInputDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "DALI",
            "DaliGenericInput",
            95, 22,
            string.Empty, "DaliGenericInput",
            true, true, false);

        public DaliGenericInputDesignTimeBlockFactory(
            IDevicesManager devicesManager,
            WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(DaliGenericInputBlockType.BlockType, devicesManager, deviceModelProvider, deviceTypes, model, synchronizationTarget, hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model, string target, double modelX, double modelY,
            Guid registrationModelIdentifier, Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new DaliGenericInputDesignTimeBlock(model, target, modelX, modelY, registrationModelIdentifier, cloningToken, scheduleMode, id);
        }
    }
}
