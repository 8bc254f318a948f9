/*
 * Turns a design-time block id into a DaliLineInputRuntimeBlock built on the generic block
 * definition, giving it the target line Guid taken from the model and the DALI manager that the
 * factory holds.
 */
using A;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine {
    /// <summary>
    /// Builds the generic DALI input runtime block for blocks whose design-time model is a DaliLineInputGenericDesignTimeBlock;
    /// returns null when the block id is not found or has another model type.
    /// </summary>
    public class DaliLineInputGenericRuntimeBlockFactory : RuntimeBlockFactory {
        readonly ExternalDaliManager
            M_daliManager;

        readonly IDesignTimeWorkflowModel
            S_mWorkflow;

        internal DaliLineInputGenericRuntimeBlockFactory(IDesignTimeWorkflowModel iWorkflow, ExternalDaliManager daliManager)
            : base(DaliLineInputGenericBlockDefinition.BlockDefinition) {
            M_daliManager = daliManager;
            S_mWorkflow = iWorkflow;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized
            notifier, Guid id, object groupObject, WorkflowScheduleModes scheduleMode, Guid guid) {
            RuntimeBlock blockRef = null;
            // The as-cast turns both an unknown id and a block of another model type into null, so
            // the method returns null in those cases instead of throwing.
            DaliLineInputGenericDesignTimeBlock blockModel = S_mWorkflow.FindBlockByBlockId(id) as DaliLineInputGenericDesignTimeBlock;
            if (blockModel != null) {
                // Null or empty TargetId maps to Guid.Empty; any other text must be a valid Guid
                // string, or the Guid constructor throws FormatException.
                Guid blockTargetId = String.IsNullOrEmpty(blockModel.TargetId)?Guid.Empty:new Guid(blockModel.TargetId);
                blockRef = new DaliLineInputRuntimeBlock(model, notifier, DaliLineInputGenericBlockDefinition.BlockDefinition, id, groupObject, scheduleMode, guid, blockTargetId, M_daliManager);
            }
            return blockRef;
        }
    }
}
