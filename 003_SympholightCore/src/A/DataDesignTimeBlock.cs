/*
 * Pairs a design-time block for the ValueChangedBlockDescriptors block type with a singleton
 * factory that creates it. The factory builds every block from the same fixed block type and
 * hierarchy entry.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
    sealed class DataDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// The block type is ValueChangedBlockDescriptors.Definition rather than a descriptor class, and every instance gets the
        /// fixed value 80.0.
        /// </summary>
        public DataDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, ValueChangedBlockDescriptors.Definition, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) { }
    }
    sealed class DataDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private DataDesignTimeBlockFactory() : base(ValueChangedBlockDescriptors.Definition, Hierarchy) { }
        /// <summary>
        /// Static initializers run in textual order, so Hierarchy must stay above Instance.
        /// Otherwise the constructor called for Instance would pass a still-null hierarchy to the
        /// base factory.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(OPS.K(57564), OPS.K(63358), 10, 10, string.Empty, OPS.K(63399), true, true, false);
        public static DataDesignTimeBlockFactory Instance = new DataDesignTimeBlockFactory();
        public override bool CreatesInstanceBasedBlocks { get { return false; } }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) => new DataDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
    }
}
