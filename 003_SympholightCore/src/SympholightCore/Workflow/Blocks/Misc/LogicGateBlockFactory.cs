/*
 * Singleton factory that registers the logic gate type under its hierarchy entry and creates a
 * LogicGateBlock for each request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc
{
    internal sealed class LogicGateBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement("IDOS_LOGIC_SHORT", "IDOS_LOGIC_GATE", 60, 2, string.Empty, "IDOS_LOGIC_GATE_DESC", true, true, false);

        public static LogicGateBlockFactory Instance = new LogicGateBlockFactory();
        public override bool CreatesInstanceBasedBlocks => false;

        private LogicGateBlockFactory()
            : base(LogicGateBlocks.Type, HierarchyElement)
        {
        }

        /// <summary>
        /// The name argument is ignored; the new block sets up its inputs from its input count.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel parent, string name, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new LogicGateBlock(parent, x, y, outputConnection, parentId, scheduleMode, id);
        }
    }
}
