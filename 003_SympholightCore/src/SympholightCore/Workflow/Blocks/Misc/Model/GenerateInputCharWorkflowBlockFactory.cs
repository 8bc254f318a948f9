/*
 * Factory whose static Instance registers Generate Input Char in the designer hierarchy and
 * creates a GenerateInputCharDesignTimeBlock each time the block is placed.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Runtime;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    sealed class GenerateInputCharWorkflowBlockFactory: DesignTimeBlockFactory
    {
        public GenerateInputCharWorkflowBlockFactory()
            : base(GenerateInputCharBlockType.Type, s_hierarchyInfo)
        {
        }

        /// <summary>
        /// Static initializers run in textual order, so this must stay above Instance; otherwise
        /// the constructor would pass a null hierarchy entry to the base.
        /// </summary>
        private static readonly HierarchyElement s_hierarchyInfo = new HierarchyElement("GenerateInputChar", "Generate Input Char", 60, 4, string.Empty, "Generate Input Char Workflow Block", true, true); 

        public static GenerateInputCharWorkflowBlockFactory Instance = new GenerateInputCharWorkflowBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double posX, double posY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
        {
            // Each call builds a new block, whose constructor immediately sizes its inputs from
            // NumberOfInputs.
            return new GenerateInputCharDesignTimeBlock(model, posX, posY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef);
        }
    }
}
