using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Stand-in: base of the design-time factories of blocks that are not in this source tree.
    /// CoreLifetimeManager registers them by name; each registers the block's type (named after the
    /// block, without ports or properties) so the program starts and shows holding the block load.
    /// The block is not offered in the designer's palette and does nothing.
    /// </summary>
    internal abstract class StandInBlockFactory : DesignTimeBlockFactory
    {
        protected StandInBlockFactory(string blockName)
            : base(StandInBlockTypes.Get(blockName), null)
        {
        }

        /// <summary>
        /// For a block whose type is in the tree but whose design-time block is not: saved blocks
        /// of that type load as blocks that do nothing.
        /// </summary>
        protected StandInBlockFactory(IBlockType blockType)
            : base(blockType, null)
        {
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new StandInDesignTimeBlock(designTimeModel, ManufacturedType, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
