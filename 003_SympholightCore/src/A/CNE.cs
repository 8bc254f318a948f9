/*
 * Factory for astronomic condition blocks. It keeps the configuration supplied at construction and
 * hands it to every BNE it creates, so each new block starts from those defaults.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using System;
using Torverex.Contracts.Internal;

#pragma warning disable CS0114 // Member hides inherited member; missing override keyword

namespace A
{
    internal sealed class CNE : DesignTimeBlockFactory
    {
        private readonly ISympholightConfigurationInternal DefaultConfiguration;

        public CNE(ISympholightConfigurationInternal Configuration)
            : base(AstronomicConditionBlock.Type, Hierarchy)
        {
            this.DefaultConfiguration = Configuration;
        }

        /// <summary>
        /// The type's static initialisation finishes before any constructor's base call can read
        /// Hierarchy, so declaring it below the constructor still gives the base a set value.
        /// </summary>
        private static readonly HierarchyElement Hierarchy =
            new HierarchyElement(@"Control", @"Astronomic Condition", 50, 4, @"", @"Timing", false, true,
                false);

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel V,
            string Name, double Left, double Top, Guid TypeMajorVersion, Guid TypeId,
            WorkflowScheduleModes ScheduleMode, Guid BlockId)
        {
            return new BNE(V, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId, DefaultConfiguration);
        }
    }
}
