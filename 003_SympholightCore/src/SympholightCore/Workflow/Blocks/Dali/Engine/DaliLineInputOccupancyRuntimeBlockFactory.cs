/*
 * Creates a DaliLineInputOccupancyRuntimeBlock for a design-time occupancy block, converting its
 * TargetId text into the Guid of the DALI line to attach to and sharing the factory's DALI manager
 * with the new block.
 */
using A;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine {
    /// <summary>
    /// Builds the occupancy runtime block for blocks whose design-time model is a DaliLineInputOccupancyDesignTimeBlock; the cast
    /// throws if the model found has another type.
    /// </summary>
    public class DaliLineInputOccupancyRuntimeBlockFactory : RuntimeBlockFactory {
        readonly ExternalDaliManager
            _daliManager;

        readonly IDesignTimeWorkflowModel
            _workflow;

        internal DaliLineInputOccupancyRuntimeBlockFactory(IDesignTimeWorkflowModel workflow, ExternalDaliManager daliManager)
            : base(DaliLineInputOccupancyBlock.BlockDefinition) {
            _daliManager = daliManager;
            _workflow = workflow;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized
            notifier, Guid id, object groupObject, WorkflowScheduleModes scheduleMode, Guid guid) {
            RuntimeBlock blockRef = null;
            // A null lookup result passes the cast and leads to a null return; only a model of a
            // different type throws InvalidCastException.
            DaliLineInputOccupancyDesignTimeBlock blockModel = (DaliLineInputOccupancyDesignTimeBlock)
                _workflow.FindBlockByBlockId(id);
            if (blockModel != null) {
                // Null or empty TargetId maps to Guid.Empty; any other text must be a valid Guid
                // string, or the Guid constructor throws FormatException.
                Guid blockTargetId = String.IsNullOrEmpty(blockModel.TargetId)?Guid.Empty:new Guid(blockModel.TargetId);
                // The occupancy block supplies its own block definition to the base class, so none
                // is passed here.
                blockRef = new DaliLineInputOccupancyRuntimeBlock(model, notifier, id, groupObject, scheduleMode, guid, blockTargetId, _daliManager);
            }
            return blockRef;
        }
    }
}
