using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Content.Model;
using SympholightCore.Workflow.Blocks.Basic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    /// <summary>
    /// Factory for the action pad color picker wheel block.
    /// </summary>
    internal sealed class ActionPadColorPickerWheelBlockFactory : ActionPadControlBlockFactory
    {
        /// <summary>
        /// Shared by every instance. The static constructor sets it before any instance constructor
        /// runs, so the base call always receives it.
        /// </summary>
        private static readonly HierarchyElement hierarchyElementClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPadColorPickerWheelBlockFactory"/> class.
        /// </summary>
        /// <param name="designTimeContent">The design time content.</param>
        /// <param name="workflowModel">The workflow model.</param>
        public ActionPadColorPickerWheelBlockFactory(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel workflowModel)
            : base(RectBlockType.BlockType, ApColorPickerWheel.Class, designTimeContent, workflowModel, hierarchyElementClass)
        {
        }

        /// <summary>
        /// The defined hierarchy element class.
        /// </summary>
        static ActionPadColorPickerWheelBlockFactory()
        {
            // Built once per application domain. It shares ApColorPickerBlockDescription with the
            // "Color Picker" factory, so both entries show the same text. The fourth argument, 16,
            // differs from the other action pad factories.
            hierarchyElementClass = new HierarchyElement(
                      Consts.Actionpad,
                      "Color Picker 2",
                      20,
                      16,
                      string.Empty,
                      Resources.ApColorPickerBlockDescription,
                      true,
                      true,
                      false);
        }

        /// <summary>
        /// Creates the x design time block.
        /// </summary>
        /// <param name="workflowModel">The workflow model.</param>
        /// <param name="xamlTag">The xaml tag.</param>
        /// <param name="left">The left position.</param>
        /// <param name="top">The top position.</param>
        /// <param name="blockId">The block identifier.</param>
        /// <param name="previousBlockId">The previous block identifier.</param>
        /// <param name="scheduleMode">Indicates how this sub-workflow defined by this block will be spawned.</param>
        /// <param name="spawnId">A unique value used to associate all blocks of a spawned workflow together.</param>
        /// <returns>
        /// The Block
        /// </returns>
        internal override IDesignTimeBlock CreateXDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, String xamlTag, Double left, Double top, Guid blockId, Guid previousBlockId, WorkflowScheduleModes scheduleMode, Guid spawnId)
        {
            // A new block on every call. The factory adds only its ManufacturedType to the
            // caller's arguments.
            return new ContentTargetDesignTimeBlock(workflowModel, ManufacturedType, xamlTag, left, top, blockId, previousBlockId, scheduleMode, spawnId);
        }
    }
}
