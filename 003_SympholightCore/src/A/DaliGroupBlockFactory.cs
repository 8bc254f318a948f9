using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali.Faders;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    /// <summary>
    /// Factory for the DaliGroupBlock.
    /// </summary>
    internal sealed class DaliGroupBlockFactory : LayoutGroupDesignTimeBlockFactory
    {
        /// <summary>
        /// Shared by every instance. The static constructor sets it before any instance constructor
        /// runs, so the base call always receives the built element.
        /// </summary>
        private static readonly HierarchyElement hierarchyElementClass;

        /// <summary>
        /// Passed on to each design-time block this factory creates.
        /// </summary>
        private readonly ISystemModel systemModel;
        private readonly ExternalDaliManager daliManager;
        /// <summary>
        /// Unlike the other two dependencies, this one is not null-checked, so a null value is
        /// stored and handed to every new design-time block.
        /// </summary>
        private readonly WorkflowModelReferenceObserver workflowModelObserver;

        /// <summary>
        /// Initializes a new instance of the <see cref="DaliGroupBlockFactory"/> class.
        /// </summary>
        /// <param name="layoutModel">The layout model.</param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="daliManager">The dali manager.</param>
        /// <param name="workflowModel">The workflow model.</param>
        /// <param name="workflowModelObserver">The workflow model observer.</param>
        public DaliGroupBlockFactory(LayoutModel layoutModel, ISystemModel systemModel, ExternalDaliManager daliManager, IDesignTimeWorkflowModel workflowModel, WorkflowModelReferenceObserver workflowModelObserver)
            : base(DaliGroupBlock.Type, DaliBallastFuncSpec.Class, layoutModel, workflowModel, hierarchyElementClass)
        {
            // Fails fast at construction rather than when the first block is created.
            this.systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            this.daliManager = daliManager ?? throw new ArgumentNullException(nameof(daliManager));
            // May be null; see the field.
            this.workflowModelObserver = workflowModelObserver;
        }

        /// <summary>
        /// The defined hierarchy element class.
        /// </summary>
        static DaliGroupBlockFactory()
        {
            // Built once per application domain. The base constructor gets it through the static
            // field, so it must be assigned here and not in the instance constructor.
            hierarchyElementClass = new HierarchyElement("dali.electronic_ballast_group", "Electronic Ballast Groups", 90, 1, string.Empty, "Electronic Ballast Group Blocks Provide a Way To Control A Collection of Ballasts", true, true, false);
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
        /// <returns>The Block</returns>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string xamlTag, Double left, Double top, Guid blockId, Guid previousBlockId, WorkflowScheduleModes scheduleMode, Guid spawnId)
        {
            // The block is created before the tag is checked, so a tag that is not a Guid still
            // yields a block, only without a layout-based display name.
            DaliGroupDesignTimeBlock block = new DaliGroupDesignTimeBlock(workflowModel, ManufacturedType, xamlTag, left, top, blockId, previousBlockId, workflowModelObserver, systemModel, daliManager, scheduleMode, spawnId);

            // Only a tag that parses as a Guid is looked up as a target. Any other tag, including
            // null or empty, skips the lookup without an exception.
            if (Guid.TryParse(xamlTag, out Guid targetId))
            {
                // A Guid that belongs to no layout gives null, and the display name then stays as
                // the block set it.
                Layout layout = FindLayoutOfGroup(targetId);
                if (layout != null)
                    block.TargetDisplayName = DesignTimeBlockFactory.CreateBlockTargetDisplayName(layout.Name, block.TargetDisplayName);
            }

            // Never null; the lookup steps only adjust the display name.
            return block;
        }
    }
}
