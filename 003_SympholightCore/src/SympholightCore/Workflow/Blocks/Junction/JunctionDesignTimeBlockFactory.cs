using System;
using A;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Junction
{
    /// <summary>
    /// Designer factory of the junction block (<see cref="JunctionDesignTimeBlock"/>, type <see cref="JunctionBlockDescriptors.Type"/>): the
    /// block is not tied to a target; its in/out mode and output count make its ports.
    /// </summary>
    internal sealed class JunctionDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// The junction's texts are hidden strings, so the type's own name stands for category,
        /// sub-category and tool tip.
        /// </summary>
        private static readonly HierarchyElement _hierarchyElement = new HierarchyElement(JunctionBlockDescriptors.Type.DisplayName, JunctionBlockDescriptors.Type.DisplayName, 10, 3, string.Empty, JunctionBlockDescriptors.Type.DisplayName, true, true, false);

        public static JunctionDesignTimeBlockFactory Instance = new JunctionDesignTimeBlockFactory();

        private JunctionDesignTimeBlockFactory()
            : base(JunctionBlockDescriptors.Type, _hierarchyElement)
        {
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid id, Guid lineId, WorkflowScheduleModes scheduleMode, Guid collectionId)
        {
            return new JunctionDesignTimeBlock(model, x, y, id, lineId, scheduleMode, collectionId);
        }
    }
}
