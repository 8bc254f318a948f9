/*
 * Wraps the DynamicEventBlockDescriptors block type in a design-time block and a singleton
 * factory. The block has three constructors that differ only in whether a name and a description
 * are forwarded to the base, and all of them pass the fixed value 80.0. The factory uses the
 * shortest constructor and always passes DynamicEventBlockDescriptors.Definition as the block
 * type.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    sealed class DynamicEventBlock : DesignTimeBlock
    {
        public DynamicEventBlock(IDesignTimeWorkflowModel model, IBlockType blockType, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, blockType, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) { }
        public DynamicEventBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, blockType, name, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) { }
        public DynamicEventBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string name, string description, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, blockType, name, description, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0) { }
    }
    sealed class DynamicEventBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// The constructor is private, so Instance is the only factory object. Its base receives
        /// the same Definition that CreateBlockCore gives each new block.
        /// </summary>
        private DynamicEventBlockFactory() : base(DynamicEventBlockDescriptors.Definition, Hierarchy) { }
        /// <summary>
        /// Static initializers run in textual order, so this field must come before Instance.
        /// Moving it below Instance would hand the base factory a null hierarchy.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(OPS.K(58658), OPS.K(65368), 30, 14, string.Empty, OPS.K(65393), true, true, false);
        public static DynamicEventBlockFactory Instance = new DynamicEventBlockFactory();
        public override bool CreatesInstanceBasedBlocks { get { return false; } }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) => new DynamicEventBlock(model, DynamicEventBlockDescriptors.Definition, x, y, tabView, blockId, scheduleMode, scheduleInstance);
    }
}
