/*
 * Factory for the random pulse generator. The private constructor leaves Instance as its one
 * object, which registers the block in the designer hierarchy and creates
 * GlintRandomPulseGenDesignTimeBlock instances.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    sealed class GlintRandomPulseGenWorkflowBlockFactory: DesignTimeBlockFactory
    {
        private GlintRandomPulseGenWorkflowBlockFactory()
            : base(GlintRandomPulseGenBlockType.Type, s_hierarchyInfo)
        {
        }

        /// <summary>
        /// This must stay above Instance, because static initializers run in textual order and the
        /// constructor passes this field to the base.
        /// </summary>
        private static readonly HierarchyElement s_hierarchyInfo = new HierarchyElement("GlintVariableRandomPulseGen", "Random Pulse Generator", 10, 6, string.Empty, "Glint Variable Rand Pulse Gen Workflow Block", true, true); 

        public static GlintRandomPulseGenWorkflowBlockFactory Instance = new GlintRandomPulseGenWorkflowBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double posX, double posY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
        {
            // Each call returns a new block whose caption starts from the stored Period.
            return new GlintRandomPulseGenDesignTimeBlock(model, posX, posY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef);
        }
    }
}
