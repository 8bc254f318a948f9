/*
 * Provides one shared factory for the switch-case block. The private constructor passes the block
 * type and a static palette entry to the base factory; the entry is named after the type's display
 * name, uses the description key "DescriptionSwitchCase" and shows a leaf checkbox.
 * CreateBlockCore creates a SwitchCaseDesignTimeBlock for each request.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;

    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

	internal sealed class SwitchCaseBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HIERARCHY_ELEMENT = new HierarchyElement(
            string.Empty,
            SwitchCaseBlock.Type.DisplayName,
            30,
            10,
            string.Empty,
            "DescriptionSwitchCase",
            isVisible: true,
            showCheckBoxOnLeafItem: true);

        public static SwitchCaseBlockFactory SwitchCase = new SwitchCaseBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

		private SwitchCaseBlockFactory() : base(SwitchCaseBlock.Type, HIERARCHY_ELEMENT)
		{
        }

        /// <summary>
        /// blockScope is not forwarded to the new block.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockScope, double posX, double posY, Guid tabview, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
			return new SwitchCaseDesignTimeBlock(workflowModel, posX, posY, tabview, blockId, scheduleMode, scheduleInstance);
        }
    }
}
