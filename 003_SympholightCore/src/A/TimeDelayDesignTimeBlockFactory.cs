/*
 * Singleton factory for the Time Delay block. Its private constructor leaves Instance as the only
 * object, described by the Events / Time Delay hierarchy entry in the Misc group. Each
 * CreateBlockCore call returns a new TimeDelayDesignTimeBlock.
 */
using SympholightCore.Workflow.Model;
using System;

#pragma warning disable CS0114 // Member hides inherited member; missing override keyword

namespace A
{
    internal sealed class TimeDelayDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private TimeDelayDesignTimeBlockFactory()
            : base(TimeDelayBlockDescriptors.Definition, Hierarchy)
        {
        }

        /// <summary>
        /// Static initialisers run in textual order, so this must stay above Instance. Otherwise the
        /// base constructor would receive a null hierarchy.
        /// </summary>
        private static readonly HierarchyElement Hierarchy =
            new HierarchyElement(@"Events", @"Time Delay", 70, 10, @"", @"Misc", true, true, false);

        public static TimeDelayDesignTimeBlockFactory Instance = new TimeDelayDesignTimeBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel,
            string name, double x, double y, Guid tabView, Guid blockId,
            WorkflowScheduleModes
                scheduleMode, Guid
                scheduleInstance)
        {
            // The Guid and mode arguments are passed on in the same order they arrive, so their
            // positions must keep matching the block constructor's parameters.
            return new TimeDelayDesignTimeBlock(designTimeModel, x, y, tabView, blockId, scheduleMode, scheduleInstance);
        }
    }
}
