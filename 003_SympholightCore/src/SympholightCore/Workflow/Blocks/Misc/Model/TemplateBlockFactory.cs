using A;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the <see cref="DesignTimeBlockFactory"/> for creating template block instances.
    /// </summary>
    internal sealed class TemplateBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        private TemplateBlockFactory() : base(TemplateBlock.Type, Hierarchy)
        { /* do nothing. */ }

        /// <summary>
        /// Represents the <see cref="HierarchyElement"/> identifying the specific hierachical location.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            WorkflowViewModelRes.HierarchyRoot,
            WorkflowViewModelRes.HierarchyEvents,
            0,
            1,
            WorkflowViewModelRes.HierarchyKeywords,
            string.Empty,
            false,
            true,
            false);

        /// <summary>
        /// Represents the <see cref="TemplateBlockFactory"/> instance.
        /// </summary>
        public static TemplateBlockFactory Default = new TemplateBlockFactory();

        /// <summary>
        /// See <see cref="DesignTimeBlockFactory.CreatesInstanceBasedBlocks"/>.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => true;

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
            // The factory reports instance-based blocks, unlike the SetEvent and GetEvent
            // factories, which report false for the same property.
            return new TemplateDesignTimeBlock(workflow, locationX, locationY, immutableIdentifier, blockIdentifier, schedulingMode, scheduleEvent);
        }
    }
}
