using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Stand-in: base of the runtime factories of blocks that are not in this source tree.
    /// CoreLifetimeManager registers them by name; each makes, for a saved block of its type, a
    /// runtime block that does nothing.
    /// </summary>
    internal abstract class StandInRuntimeBlockFactory : RuntimeBlockFactory
    {
        protected StandInRuntimeBlockFactory(string blockName)
            : base(StandInBlockTypes.Get(blockName))
        {
        }

        /// <summary>
        /// For a block whose design-time type is in the tree but whose runtime block is not: saved
        /// blocks of that type get a runtime block that does nothing.
        /// </summary>
        protected StandInRuntimeBlockFactory(IBlockType blockType)
            : base(blockType)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new StandInRuntimeBlock(workflowModel, initializationTarget, ManufacturedType, blockId, configuration, scheduleMode, parentId);
        }
    }
}
