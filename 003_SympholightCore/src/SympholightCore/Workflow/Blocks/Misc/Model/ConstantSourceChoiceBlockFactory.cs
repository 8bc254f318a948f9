/*
 * Provides one shared factory for the choice source block. The private constructor passes the
 * block type and a static palette entry to the base factory; the entry is built from the type's
 * friendly name and a localized description. CreateBlockCore turns each creation request into a
 * new design-time block.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;

    using SympholightCore.Language.Resources;
    using SympholightCore.Workflow.Model;

    internal class ConstantSourceChoiceBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HIERARCHY_ELEMENT = new HierarchyElement(
            string.Empty,
            ConstantSourceChoiceBlock.TYPE.FriendlyName,
            -1,
            -1,
            string.Empty,
            BlockResources.ConstantSourceChoiceBlockDescription,
            showInPalette: true,
            isEngineVisible: true);

        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static ConstantSourceChoiceBlockFactory ConstantSourceChoice = new ConstantSourceChoiceBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        private ConstantSourceChoiceBlockFactory() : base(ConstantSourceChoiceBlock.TYPE, HIERARCHY_ELEMENT)
        {
        }

        /// <summary>
        /// blockScope is accepted but not passed on to the new block.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockScope, double posX, double posY, Guid tabview, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new ConstantSourceChoiceDesignTimeBlock(workflowModel, posX, posY, tabview, blockId, scheduleMode, scheduleInstance);
        }
    }
}
