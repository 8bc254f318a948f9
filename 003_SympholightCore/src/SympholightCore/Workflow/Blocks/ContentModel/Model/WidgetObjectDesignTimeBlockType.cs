/*
 * A singleton factory that creates WidgetObjectDesignTimeBlock instances and places them in the
 * widget category of the block hierarchy.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using SympholightCore.Workflow.Model;
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    /// <summary>
    /// Creates the design time blocks that refer to a widget object
    /// </summary>
    internal sealed class WidgetObjectDesignTimeBlockType : DesignTimeBlockFactory
    {
        /// <summary>
        /// Built once for the type and shared by the single factory instance.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(StringResources.WidgetBlockCategory,
                                    StringResources.WidgetName, 120, 1, string.Empty, StringResources.WidgetBlockNameInfo, true, true, false);

        /// <summary>
        /// Holds the only instance, since the constructor is private.
        /// </summary>
        public static WidgetObjectDesignTimeBlockType BlockType = new WidgetObjectDesignTimeBlockType();

        private WidgetObjectDesignTimeBlockType()
            : base(WidgetObjectBlockType.BlockType, hierarchyElement)
        { }

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflow, string version,
            double xCoordinate, double yCoordinate,
            Guid id, Guid properties, WorkflowScheduleModes schedulingMode, Guid typeId)
        {
            // The version argument is not used; each call returns a new block with the given
            // position, id and scheduling settings.
            return new WidgetObjectDesignTimeBlock(workflow, xCoordinate, yCoordinate, id, properties, schedulingMode, typeId);
        }
    }
}
