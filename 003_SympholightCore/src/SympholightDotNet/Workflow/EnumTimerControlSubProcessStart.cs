/*
 * Makes design-time blocks for the start of a timer control sub-process. A static HierarchyElement
 * places them in the misc category, and CreateBlockCore builds a
 * TimerControlSubProcessStartDesignTimeBlock of the manufactured type at the given position.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumTimerControlSubProcessStart : DesignTimeBlockFactory
	{
        private static readonly HierarchyElement Feature;

		/// <summary>
		/// Pairs the timer control start type identifier with Sequence.Class and the static
		/// Feature.
		/// </summary>
		public EnumTimerControlSubProcessStart(DesignTimeContent content, IDesignTimeWorkflowModel workflowModel) : base(Names.TimerControlStartBlockTypeIdentifier, Sequence.Class, content, workflowModel, Feature)
		{
        }

        /// <summary>
        /// Sets Feature before any instance is created, so the constructor never passes null.
        /// </summary>
        static EnumTimerControlSubProcessStart()
        {
            Feature = new HierarchyElement(Names.MiscBlocksCategoryIdentifier, Names.TimerControlSubProcessStartBlockDisplayName, 80, 4, string.Empty, Names.TimerControlSubProcessStartBlockDescription, true, true, false);
        }


        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string displayName, double x, double y, Guid blockId, Guid endpointId, WorkflowScheduleModes scheduleMode, Guid targetId)
		{
			return new TimerControlSubProcessStartDesignTimeBlock(workflowModel, ManufacturedType, displayName, x, y, blockId, endpointId, scheduleMode, targetId);
		}
	}
}
