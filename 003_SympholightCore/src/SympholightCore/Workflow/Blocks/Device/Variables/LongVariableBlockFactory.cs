/*
 * Singleton factory that pairs the long variable type with its hierarchy entry and creates a
 * LongVariableBlock for each request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    internal sealed class LongVariableBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement("IDOS_GENERAL_SHORT", "IDOS_VARIABLE_LONG", 110, 6, string.Empty, "IDOS_VARIABLE_LONG_DESC", true, true, false);

        /// <summary>
        /// Shared instance; the private constructor keeps other code from making more.
        /// </summary>
        public static LongVariableBlockFactory Instance = new LongVariableBlockFactory();
        public override bool CreatesInstanceBasedBlocks => false;

        private LongVariableBlockFactory()
            : base(LongVariableBlocks.Type, HierarchyElement)
        {
        }

        /// <summary>
        /// The name argument is ignored; the block derives its display name from its own
        /// properties.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel parent, string name, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new LongVariableBlock(parent, x, y, outputConnection, parentId, scheduleMode, id);
        }
    }
}
