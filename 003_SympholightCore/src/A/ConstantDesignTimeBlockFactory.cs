/*
 * Makes ConstantDesignTimeBlock instances through the shared Instance and lists the block under a
 * hierarchy element named "Constant". CreatesInstanceBasedBlocks returns false for these blocks.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class ConstantDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private ConstantDesignTimeBlockFactory() : base(ConstantBlockDescriptors.Definition, hierarchyElement)
        {
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double positionX, double positionY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new ConstantDesignTimeBlock(workflowModel, positionX, positionY, tabView, blockId, scheduleMode, scheduleInstance);
        }

        /// <summary>
        /// This static field is declared before Instance on purpose. Static initializers run in
        /// textual order, so it already exists when Instance's constructor passes it to the base;
        /// swapping the two would hand the base null.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement("Constant", "Constant", 30, 2, string.Empty, "Provides a constant value", true, true, false);

        public static ConstantDesignTimeBlockFactory Instance = new ConstantDesignTimeBlockFactory();
    }
}
