/*
 * Builds runtime blocks for DigitalDaliBlock.Type from design-time data. Each id is resolved to a
 * DigitalDaliDesignTimeBlock, and its TargetId string becomes the target Guid of a new
 * DigitalDaliRuntimeBlock. That block also receives the device manager and external DALI manager
 * held by the factory. If no digital design-time block matches the id, the method returns null.
 */
using Torverex.Devices.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Dali.Model.Digital;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DigitalDaliRuntimeBlockFactory :
        RuntimeBlockFactory
    {
        /// <summary>
        /// Passed through to every created block; never used by the factory itself.
        /// </summary>
        private readonly DevicesManager _devicesManager;

        /// <summary>
        /// Used only to find the design-time block for an id.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _workflowModel;

        private readonly ExternalDaliManager _externalDaliManager;

        public DigitalDaliRuntimeBlockFactory(DevicesManager devicesManager, 
            IDesignTimeWorkflowModel workflowModel,
            ExternalDaliManager externalDaliManager) : 
            base(DigitalDaliBlock.Type)
        {
            // Each dependency is validated at construction, so CreateRuntimeBlock can use the
            // fields without null checks.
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
            DigitalDaliRuntimeBlock block = null;

            // An unknown id, or a block of another type, yields null here, and the method returns
            // null.
            var designTimeBlock = _workflowModel.FindBlockByBlockId(id) as DigitalDaliDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId maps to Guid.Empty; a malformed non-empty string makes
                // new Guid throw FormatException.
                var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId)
                                    ? Guid.Empty
                                    : new Guid(designTimeBlock.TargetId);

                // The block id is passed in the constructor's workflowId position.
                block = new DigitalDaliRuntimeBlock(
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
