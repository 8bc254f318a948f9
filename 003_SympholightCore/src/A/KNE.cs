/*
 * Singleton factory, reachable as adb, whose blocks use the INE.H type. Each CreateBlockCore call
 * returns a new XNE with the given position, identifiers and schedule mode.
 */
using SympholightCore.Workflow.Model;
using System;

#pragma warning disable CS0114 // Member hides inherited member; missing override keyword

namespace A
{
    internal sealed class KNE : DesignTimeBlockFactory
    {
        private KNE()
            : base(INE.H, Hierarchy)
        {
        }

        /// <summary>
        /// Declared above adb so it is already set when adb's constructor hands it to the base.
        /// </summary>
        private static readonly HierarchyElement Hierarchy =
            new HierarchyElement(@"Control", @"Astronomic Info", 30, 4, @"", @"Timing", true, true, false);

        public static KNE adb = new KNE();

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
            return new XNE(V, Left, Top, TypeMajorVersion, TypeId, ScheduleMode, BlockId);
        }

    }
}
