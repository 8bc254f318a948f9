/*
 * Creates a DaliLineInputPushButtonRuntimeBlock for a design-time push-button block, turning its
 * TargetId text into the Guid of the DALI line to attach to and giving the block the factory's
 * shared DALI manager.
 */
using A;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine {
    /// <summary>
    /// Builds the push-button runtime block from a DaliLineInputPushButtonDesignTimeBlock design-time model; a block of another model
    /// type makes the cast throw.
    /// </summary>
    public class DaliLineInputPushButtonRuntimeBlockFactory : RuntimeBlockFactory {
        readonly ExternalDaliManager
            _daliManager;

        readonly IDesignTimeWorkflowModel
            _workflow;

        internal DaliLineInputPushButtonRuntimeBlockFactory(IDesignTimeWorkflowModel workflow, ExternalDaliManager daliManager)
            : base(DaliLineInputPushButtonBlock.BlockDefinition) {
            _daliManager = daliManager;
            _workflow = workflow;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized
            notifier, Guid id, object groupObject, WorkflowScheduleModes scheduleMode, Guid guid) {
            RuntimeBlock blockRef = null;
            // A null lookup result passes the cast and leads to a null return; only a model of a
            // different type throws InvalidCastException.
            DaliLineInputPushButtonDesignTimeBlock blockModel = (DaliLineInputPushButtonDesignTimeBlock)
                _workflow.FindBlockByBlockId(id);
            if (blockModel != null) {
                // Null or empty TargetId maps to Guid.Empty; any other text must be a valid Guid
                // string, or the Guid constructor throws FormatException.
                Guid blockTargetId = String.IsNullOrEmpty(blockModel.TargetId)?Guid.Empty:new Guid(blockModel.TargetId);
                // The push-button block supplies its own block definition to the base class, so
                // none is passed here.
                blockRef = new DaliLineInputPushButtonRuntimeBlock(model, notifier, id, groupObject, scheduleMode, guid, blockTargetId, _daliManager);
            }
            return blockRef;
        }
    }
}
