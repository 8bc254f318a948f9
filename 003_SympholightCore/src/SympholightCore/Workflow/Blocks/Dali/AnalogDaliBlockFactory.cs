/*
 * Builds runtime blocks for AnalogDaliBlock.Type, using the design-time workflow model to find
 * each block's target device. CreateRuntimeBlock looks up the design-time block by id and turns
 * its TargetId string into a Guid. It then passes that Guid, together with the device and external
 * DALI managers held by the factory, to a new AnalogDaliRuntimeBlock. If no analog design-time
 * block exists for the id, it returns null instead of a block.
 */
using Torverex.Devices.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Dali.Model.Analog;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class AnalogDaliBlockFactory :
        RuntimeBlockFactory
    {
        private readonly DevicesManager _devicesManager;
        private readonly IDesignTimeWorkflowModel _workflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        public AnalogDaliBlockFactory(
            DevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            ExternalDaliManager externalDaliManager) : 
            base(AnalogDaliBlock.Type)
        {
            // All three dependencies are checked up front, so a missing one fails when the factory
            // is built rather than on the first block creation.
            if (devicesManager == null)
            {
                throw new ArgumentNullException(nameof(devicesManager));
            }

            if (workflowModel == null)
            {
                throw new ArgumentNullException(nameof(workflowModel));
            }

            if (externalDaliManager == null)
            {
                throw new ArgumentNullException(nameof(externalDaliManager));
            }

            _devicesManager = devicesManager;
            _workflowModel = workflowModel;
            _externalDaliManager = externalDaliManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized nofityInitialized,
            Guid id,
            object context,
            WorkflowScheduleModes scheduleMode,
            Guid workflowScheduleId)
        {
            AnalogDaliRuntimeBlock block = null;

            // The as cast gives null both for an unknown id and for a block of another type;
            // either way the method returns null.
            var designTimeBlock = _workflowModel.FindBlockByBlockId(id) as AnalogDaliDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId means no target (Guid.Empty). A non-empty string that
                // is not a valid Guid makes new Guid throw FormatException.
                var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId)
                                    ? Guid.Empty
                                    : new Guid(designTimeBlock.TargetId);

                // The block id is passed in the constructor's workflowId position.
                block = new AnalogDaliRuntimeBlock(
                                workflowModel,
                                nofityInitialized,
                                _devicesManager,
                                _externalDaliManager,
                                id,
                                context,
                                scheduleMode,
                                workflowScheduleId,
                                targetId);
            }

            return block;
        }
    }
}
