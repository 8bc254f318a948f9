/*
 * Provides one shared factory for the float choice source block. The private constructor passes
 * the block type and a static palette entry to the base factory; the entry is built from the
 * type's friendly name and a localized description. CreateBlockCore creates a
 * ConstantSourceFloatChoiceDesignTimeBlock for each request.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;

    using SympholightCore.Language.Resources;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    internal sealed class ConstantSourceFloatChoiceBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HIERARCHY_ELEMENT = new HierarchyElement(
            string.Empty,
            ConstantSourceFloatChoiceBlock.TYPE.FriendlyName,
            30,
            8,
            string.Empty,
            BlockResources.ConstantSourceFloatChoiceBlockDescription,
            showInPalette: true,
            isEngineVisible: true);

        /// <summary>
        /// This is the only instance, because the private constructor blocks any others.
        /// </summary>
        public static ConstantSourceFloatChoiceBlockFactory ConstantSourceFloatChoice = new ConstantSourceFloatChoiceBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        private ConstantSourceFloatChoiceBlockFactory() : base(ConstantSourceFloatChoiceBlock.TYPE, HIERARCHY_ELEMENT)
        {
        }

        /// <summary>
        /// blockScope is accepted but not passed to the new block.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockScope, double posX, double posY, Guid tabview, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new ConstantSourceFloatChoiceDesignTimeBlock(workflowModel, posX, posY, tabview, blockId, scheduleMode, scheduleInstance);
        }
    }
}
