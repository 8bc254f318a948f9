/*
 * Singleton factory for the Enabled block type HNE.H. Its private constructor leaves acu as the
 * only instance, and that instance builds ANE blocks, which carry the same type.
 */
using SympholightCore.Workflow.Model;
using System;

#pragma warning disable CS0114 // Member hides inherited member; missing override keyword

namespace A
{
    internal sealed class ENE : DesignTimeBlockFactory
    {
        private ENE()
            : base(HNE.H, Hierarchy)
        {
        }

        /// <summary>
        /// Declared above acu so it is already set when acu's constructor passes it to the base.
        /// </summary>
        private static readonly HierarchyElement Hierarchy =
            new HierarchyElement(@"Events", @"Enabled", 70, 8, @"", @"Misc", true, true, false);

        public static ENE acu = new ENE();

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel V,
            string Name,
            double Left,
            double Top,
            Guid TypeMajorVersion,
            Guid TypeId,
            WorkflowScheduleModes ScheduleMode,
            Guid BlockId)
        {
            return new ANE(V, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId);
        }
    }
}
