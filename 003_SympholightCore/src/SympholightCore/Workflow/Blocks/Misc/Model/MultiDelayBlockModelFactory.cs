/*
 * Registers the MultiDelay block with the design-time block factory system through one shared
 * instance, Default, built with the MultiDelay block type and a hierarchy entry under
 * "Logic_Blocks". Each requested block becomes a new MultiDelayBlockModel with the given workflow,
 * position, owner, container, schedule mode and id.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Factory that is responsible for creating design time MultiDelay blocks.
    /// </summary>
    internal sealed class MultiDelayBlockModelFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Creates the design time block factory which is used to create instances of block type MultiDelayBlock.
        /// </summary>
        private MultiDelayBlockModelFactory() : base(MultiDelayBlock.Type, Hierarchy)
        {
        }

        /// <summary>
        /// Must stay declared above Default: static initializers run in textual order, and the
        /// private constructor passes Hierarchy to the base, so moving it below would hand the base
        /// a null entry.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("Logic_Blocks",
                                                                           "MultiDelay",
                                                                           70,
                                                                           12,
                                                                           string.Empty,
                                                                           "SympholightCore.Workflow.Blocks.Misc.Model.MultiDelayBlock",
                                                                           true,
                                                                           true,
                                                                           false);

        /// <summary>
        /// Default design time factory for the MultiDelay block.
        /// </summary>
        public static MultiDelayBlockModelFactory Default = new MultiDelayBlockModelFactory();

        #region Overrides of DesignTimeBlockFactory

        /// <summary>
        /// Blocks made by this factory are not instance based.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// blockName is not passed on; the model is built from MultiDelayBlock.Type and the
        /// remaining arguments only.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel,
                                        string blockName,
                                        double x,
                                        double y,
                                        Guid ownerId,
                                        Guid containerId,
                                        WorkflowScheduleModes scheduleMode,
                                        Guid id)
            => new MultiDelayBlockModel(workflowModel, x, y, ownerId, containerId, scheduleMode, id);

        #endregion
    }
}
