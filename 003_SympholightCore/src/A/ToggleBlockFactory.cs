/*
 * A singleton factory that places toggle blocks in the block hierarchy and creates a
 * ToggleDesignTimeBlock for each request.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class ToggleBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// The constructor is private, so Instance is the only instance.
        /// </summary>
        private ToggleBlockFactory()
            : base(ToggleBlockDefinition.Type, hierarchyElement)
        {
        }
        /// <summary>
        /// Must stay above Instance. Static initializers run in textual order, so moving Instance
        /// first would pass a null hierarchy element to the base constructor.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(64815), OPS.K(100951), 70, 8, string.Empty, OPS.K(101229), true, true, false);
        public static ToggleBlockFactory Instance = new ToggleBlockFactory();
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string typeName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            // typeName is not used.
            return new ToggleDesignTimeBlock(model, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
