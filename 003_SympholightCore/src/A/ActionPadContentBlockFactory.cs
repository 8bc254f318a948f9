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
    /// Factory for the action pad content block.
    /// </summary>
    internal sealed class ActionPadContentBlockFactory : ActionPadControlBlockFactory
    {
        /// <summary>
        /// Shared by every instance. The static constructor sets it before any instance constructor
        /// runs, so the base call always receives it.
        /// </summary>
        private static readonly HierarchyElement hierarchyElementClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionPadContentBlockFactory"/> class.
        /// </summary>
        /// <param name="designTimeContent">The design time content.</param>
        /// <param name="workflowModel">The workflow model.</param>
        public ActionPadContentBlockFactory(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel workflowModel)
            : base(ActionPadContentBlockDescriptors.Definition, ApContent.Class, designTimeContent, workflowModel, hierarchyElementClass)
        {
        }

        /// <summary>
        /// The defined hierarchy element class.
        /// </summary>
        static ActionPadContentBlockFactory()
        {
            // Built once per application domain. The display name "Local Content 2" is close to
            // the iframe factory's "Local Content", so keep the two distinct. The fourth argument,
            // 18, is the highest among the action pad factories.
            hierarchyElementClass = new HierarchyElement(
                       Consts.Actionpad,
                      "Local Content 2",
                      20,
                      18,
                      string.Empty,
                      Resources.ApContentBlockDescription,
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
        /// <param name="top">The top position</param>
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
            return new ActionPadContentDesignTimeBlock(workflowModel, ManufacturedType, xamlTag, left, top, blockId, previousBlockId, scheduleMode, spawnId);
        }
    }
}
