using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the <see cref="DesignTimeBlockFactory"/> for creating <see cref="GetDataBlock"/> instances.
    /// </summary>
    internal sealed class GetDataBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        private GetDataBlockFactory() : base(GetEventBlock.Type, Hierarchy)
        { /* do nothing. */ }

        /// <summary>
        /// Represents the <see cref="HierarchyElement"/> identifying the specific hierachical location.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            WorkflowViewModelRes.HierarchyRoot,
            WorkflowViewModelRes.GetEventBlock_DisplayName,
            0,
            2,
            string.Empty,
            WorkflowViewModelRes.GetEventBlock_HierarchyGroup,
            true,
            false,
            true);

        /// <summary>
        /// Represents the <see cref="GetDataBlockFactory"/> instance.
        /// </summary>
        public static GetDataBlockFactory Default = new GetDataBlockFactory();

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
            // As in the SetEvent factory, the displayName argument is not used.
            return new GetDataBlock(workflow, locationX, locationY, immutableIdentifier, blockIdentifier, schedulingMode, scheduleEvent);
        }
    }
}
