/*
 * Factory for the astronomic trigger block type, registered under its hierarchy entry, that passes
 * one configuration object into every design-time block it creates. Unlike the other factories
 * here it is not a singleton: the caller supplies the configuration through the public
 * constructor.
 */
using System;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc
{
    internal sealed class AstronomicTriggerBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement HierarchyElement = new HierarchyElement("IDOS_TRIGGER_PORT", "IDOS_ASTRONOMIC_TRIGGER", 10, 8, string.Empty, "IDOS_ASTRONOMIC_TRIGGER_DESC", true, true, false);

        /// <summary>
        /// Held for the factory's lifetime and handed to each new block.
        /// </summary>
        private readonly ISympholightConfigurationInternal configuration;

        public AstronomicTriggerBlockFactory(ISympholightConfigurationInternal configuration)
            : base(AstronomicTriggerBlock.Type, HierarchyElement)
        {
            this.configuration = configuration;
        }

        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// The name argument is ignored; the stored configuration is the block's last constructor
        /// argument.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel parent, string name, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            return new AstronomicTriggerDesignTimeBlock(parent, x, y, outputConnection, parentId, scheduleMode, id, configuration);
        }
    }
}
