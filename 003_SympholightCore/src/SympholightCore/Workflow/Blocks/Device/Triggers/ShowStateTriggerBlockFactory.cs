/*
 * Singleton factory that registers the interval trigger type under its hierarchy entry and builds
 * a ShowStateTriggerBlock for each create request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Triggers
{
    internal sealed class ShowStateTriggerBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement("IDOS_TRIGGER_PORT", "IDOS_TRIGGER_INTERVAL_UI", 10, 6, string.Empty, "IDOS_TRIGGER_INTERVAL_HIERARCHY_DESC", true, true, false);

        /// <summary>
        /// Shared instance; the constructor is private, so no other instance is made outside this
        /// class.
        /// </summary>
        public static ShowStateTriggerBlockFactory Instance = new ShowStateTriggerBlockFactory();
        public override bool CreatesInstanceBasedBlocks => false;

        private ShowStateTriggerBlockFactory()
            : base(ShowStateTriggerBlocks.ShowState, HierarchyElement)
        {
        }

        /// <summary>
        /// The name argument is not used; the block's type and display name come from
        /// ShowStateTriggerBlock itself.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel parent, string name, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new ShowStateTriggerBlock(parent, x, y, outputConnection, parentId, scheduleMode, id);
        }
    }
}
