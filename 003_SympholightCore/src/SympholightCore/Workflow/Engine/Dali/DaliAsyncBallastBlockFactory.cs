/*
 * Builds the runtime ballast block for a design-time block id. It looks the block up in the
 * design-time model and passes the block's target id and the shared DALI manager into the new
 * instance, which uses the manager to resolve its line.
 */
using System;
using SympholightCore.DaliSL;

using D = SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine.Dali
{
    internal class DaliAsyncBallastBlockFactory : RuntimeBlockFactory
    {
        //----------------------------------------------------------------------------------------

        readonly Model.IDesignTimeWorkflowModel m_designTimeModel;
        readonly ExternalDaliManager m_externalDaliManager;

        //----------------------------------------------------------------------------------------

        internal DaliAsyncBallastBlockFactory(Model.IDesignTimeWorkflowModel designTimeModel, ExternalDaliManager externalDaliManager)
            : base(DaliAsyncBallastBlockModel.BlockId)
        {
            m_externalDaliManager = externalDaliManager;

            m_designTimeModel = designTimeModel;
        }

        //----------------------------------------------------------------------------------------

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized contextObserver, Guid designTimeGlobalBlockId, object runtimeBlockContext, WorkflowScheduleModes runtimeBlockScheduleMode, Guid runtimeBlockScheduleKey)
        {
            DaliAsyncBallastBlock instanceBlock = null;

            // The as-cast yields null both when the id is unknown and when the block found is of a
            // different type.
            var designTimeBlock = m_designTimeModel.FindBlockByBlockId(designTimeGlobalBlockId) as D.Blocks.DaliAsyncBallastBlock;
            if (designTimeBlock != null)
            {
                // An empty target id becomes Guid.Empty; a non-Guid string throws FormatException
                // here.
                var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                instanceBlock = new DaliAsyncBallastBlock(workflowModel, contextObserver, designTimeGlobalBlockId, runtimeBlockContext, runtimeBlockScheduleMode, runtimeBlockScheduleKey, targetId, m_externalDaliManager);
            }

            // Returns null when no matching design-time block exists, so callers must handle a
            // missing instance.
            return instanceBlock;
        }
    }
}
