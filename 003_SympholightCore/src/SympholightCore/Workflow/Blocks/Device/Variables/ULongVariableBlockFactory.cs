/*
 * Singleton factory that ties the unsigned long variable type to its hierarchy entry and builds a
 * ULongVariableBlock per request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    internal sealed class ULongVariableBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Shares the first argument and the value 110 with the long variable entry. It differs in
        /// the fourth value, 4 instead of 6, and in its own keys.
        /// </summary>
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement("IDOS_GENERAL_SHORT", "IDOS_VARIABLE_ULONG", 110, 4, string.Empty, "IDOS_VARIABLE_ULONG_DESC", true, true, false);

        public static ULongVariableBlockFactory Instance = new ULongVariableBlockFactory();
        public override bool CreatesInstanceBasedBlocks => false;

        private ULongVariableBlockFactory()
            : base(ULongVariableBlocks.Type, HierarchyElement)
        {
        }

        /// <summary>
        /// The name argument is not used; display name comes from the block's properties.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel parent, string name, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new ULongVariableBlock(parent, x, y, outputConnection, parentId, scheduleMode, id);
        }
    }
}
