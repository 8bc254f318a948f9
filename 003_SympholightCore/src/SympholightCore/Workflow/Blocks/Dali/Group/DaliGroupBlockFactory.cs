/*
 * Builds DaliGroupRuntimeBlock instances for DaliGroupBlock.Type. Each id is looked up as a
 * DaliGroupDesignTimeBlock, and its TargetId is parsed into a Guid. That Guid and the shared
 * external DALI manager are passed to the new block; no devices manager is involved. An id without
 * a matching group design-time block produces null.
 */
using Torverex.Sympholight.Engine.Management;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Group
{
    internal sealed class DaliGroupBlockFactory :
        RuntimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel _workflowModel;

        private readonly ExternalDaliManager _externalDaliManager;

        public DaliGroupBlockFactory(
            IDesignTimeWorkflowModel workflowModel,
            ExternalDaliManager externalDaliManager) :
            base(DaliGroupBlock.Type)
        {
            // Null arguments raise ArgumentException rather than ArgumentNullException, and the
            // first message is the literal text "workflowModel".
            if (workflowModel == null)
            {
                throw new ArgumentException("workflowModel");
            }

            if (externalDaliManager == null)
            {
                throw new ArgumentException(nameof(externalDaliManager));
            }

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
            DaliGroupRuntimeBlock block = null;

            // The as cast turns both a missing block and a block of another type into null.
            var designTimeBlock = _workflowModel.FindBlockByBlockId(id) as DaliGroupDesignTimeBlock;

            if (designTimeBlock != null)
            {
                // An empty TargetId means no group target; a malformed non-empty string throws
                // FormatException.
                var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId)
                                   ? Guid.Empty
                                   : new Guid(designTimeBlock.TargetId);

                block = new DaliGroupRuntimeBlock(
                    workflowModel,
                    nofityInitialized,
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
