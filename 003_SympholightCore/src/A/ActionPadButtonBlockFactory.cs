using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    /// <summary>
    /// Factory for the action pad button block.
    /// </summary>
    internal sealed class ActionPadButtonBlockFactory : ActionPadControlBlockFactory
    {
        /// <summary>
        /// Shared by every instance. The static constructor sets it before any instance constructor
        /// runs, so the base call always receives it.
        /// </summary>
        private static readonly HierarchyElement hierarchyElementClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPadButtonBlockFactory"/> class.
        /// </summary>
        /// <param name="designTimeContent">The design time content.</param>
        /// <param name="workflowModel">The workflow model.</param>
        public ActionPadButtonBlockFactory(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel workflowModel)
            : base(AJS.BlockType, ApButton.Class, designTimeContent, workflowModel, hierarchyElementClass)
        {
        }

        /// <summary>
        /// The defined hierarchy element class.
        /// </summary>
        static ActionPadButtonBlockFactory()
        {
            // Built once per application domain. The first and third arguments match every other
            // action pad factory here. The fourth argument, 2, differs in each of them, so keep it
            // distinct when adding a factory.
            hierarchyElementClass = new HierarchyElement(
                      Consts.Actionpad,
                      "Button",
                      20,
                      2,
                      string.Empty,
                      Resources.ApButtonBlockDescription,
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
            return new IJS(workflowModel, ManufacturedType, xamlTag, left, top, blockId, previousBlockId, scheduleMode, spawnId);
        }
    }
}
