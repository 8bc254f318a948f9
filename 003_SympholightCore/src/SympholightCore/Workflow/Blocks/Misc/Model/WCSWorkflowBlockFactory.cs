/*
 * Factory that registers White Cool Shift in the designer hierarchy and creates a
 * WCSDesignTimeBlock for each placement through the static Instance.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    class WCSWorkflowBlockFactory: DesignTimeBlockFactory
    {
        public WCSWorkflowBlockFactory()
            : base(WCSBlockType.Type, s_hierarchyInfo)
        {
        }

        /// <summary>
        /// This must stay above Instance, because static initializers run in textual order and the
        /// constructor passes this field to the base.
        /// </summary>
        private static readonly HierarchyElement s_hierarchyInfo = new HierarchyElement("WCS", "White Cool Shift", 70, 4, string.Empty, "WCS Workflow Block", true, true); 

        public static WCSWorkflowBlockFactory Instance = new WCSWorkflowBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double posX, double posY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
        {
            // The new block's constructor sets its caption right away.
            return new WCSDesignTimeBlock(model, posX, posY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef);
        }
    }
}
