/*
 * Creates design-time time-trigger blocks, registering TimeTriggerBlock.Type with a fixed
 * hierarchy entry and handing the injected date-time provider to every block it makes.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class TimeTriggerDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private readonly IDateTimeProvider dateTimeProvider;
        /// <summary>
        /// Because the factory needs a provider, it has a public constructor and no shared
        /// Instance, unlike the toggle and UDP factories.
        /// </summary>
        public TimeTriggerDesignTimeBlockFactory(IDateTimeProvider dateTimeProvider)
            : base(TimeTriggerBlock.Type, hierarchyElement)
        {
            this.dateTimeProvider = dateTimeProvider;
        }
        /// <summary>
        /// Declared after the constructor but still set first, because static initializers run
        /// before any instance constructor reads the field in its base call.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(57564), OPS.K(100707), 10, 4, string.Empty, OPS.K(100809), true, true, false);
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string typeName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            // typeName is ignored; every block receives the same provider instance that this
            // factory holds.
            return new TimeTriggerDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance, dateTimeProvider);
        }
    }
}
