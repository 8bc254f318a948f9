/*
 * Lets the design-time block system create SetDataBlock instances. The factory passes
 * SetEventBlock.Type and its hierarchy placement to the base class, and CreateBlockCore builds
 * each new block. A single shared instance is exposed through Default, and the private constructor
 * prevents others from being made. Hierarchy is declared above Default, and static field
 * initializers run in textual order, so Hierarchy is already set when Default's constructor hands
 * it to the base. Swapping the two declarations would pass null.
 */
using System;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the <see cref="DesignTimeBlockFactory"/> for creating <see cref="SetDataBlock"/> instances.
    /// </summary>
    internal sealed class SetEventBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        private SetEventBlockFactory() : base(SetEventBlock.Type, Hierarchy)
        { /* do nothing. */ }

        /// <summary>
        /// Represents the <see cref="HierarchyElement"/> identifying the specific hierachical location.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            WorkflowViewModelRes.HierarchyRoot,
            WorkflowViewModelRes.SetEventBlock_DisplayName,
            0,
            1,
            string.Empty,
            WorkflowViewModelRes.SetEventBlock_HierarchyGroup,
            true,
            false,
            true);

        /// <summary>
        /// Represents the <see cref="SetEventBlockFactory"/> instance.
        /// </summary>
        public static SetEventBlockFactory Default = new SetEventBlockFactory();

        /// <summary>
        /// See <see cref="DesignTimeBlockFactory.CreatesInstanceBasedBlocks"/>.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// See <see cref="DesignTimeBlockFactory.CreateBlock"/>.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflow,
                                                       string displayName,
                                                       double locationX,
                                                       double locationY,
                                                       Guid immutableIdentifier,
                                                       Guid blockIdentifier,
                                                       WorkflowScheduleModes schedulingMode,
                                                       Guid scheduleEvent)
        {
            // Passes on every argument except displayName. The new block's constructor copies its
            // own DisplayName into the hidden display-name property.
            return new SetDataBlock(workflow, locationX, locationY, immutableIdentifier, blockIdentifier, schedulingMode, scheduleEvent);
        }
    }
}
