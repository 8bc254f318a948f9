/*
 * Makes design-time timer control blocks. A static HierarchyElement describes them in the misc
 * category, and CreateBlockCore builds a TimerControlDesignTimeBlock of the manufactured type at
 * the given position and IDs.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumTimerControl : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement Feature;

        /// <summary>
        /// Sequence.Class is passed to the base together with the timer control type identifier and
        /// the static Feature.
        /// </summary>
        public EnumTimerControl(DesignTimeContent content, IDesignTimeWorkflowModel workflowModel) : base(Names.TimerControlBlockTypeIdentifier, Sequence.Class, content, workflowModel, Feature)
        {
        }

        /// <summary>
        /// Runs before the first instance is created, so Feature is set when the constructor passes
        /// it on.
        /// </summary>
        static EnumTimerControl()
        {
            Feature = new HierarchyElement(Names.MiscBlocksCategoryIdentifier, Names.TimerControlBlockDisplayName, 80, 2, string.Empty, Names.TimerControlBlockDescription, true, true, false);
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string displayName, double x, double y, Guid blockId, Guid endpointId, WorkflowScheduleModes scheduleMode, Guid targetId)
        {
            return new TimerControlDesignTimeBlock(workflowModel, ManufacturedType, displayName, x, y, blockId, endpointId, scheduleMode, targetId);
        }
    }
}
