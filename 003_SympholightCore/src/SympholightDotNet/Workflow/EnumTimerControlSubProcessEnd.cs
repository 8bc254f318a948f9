/*
 * Makes design-time blocks for the end of a timer control sub-process. A static HierarchyElement
 * describes them in the misc category, and CreateBlockCore builds a
 * TimerControlSubProcessEndDesignTimeBlock of the manufactured type at the given position.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    internal class EnumTimerControlSubProcessEnd : DesignTimeBlockFactory
	{
        private static readonly HierarchyElement Feature;

		/// <summary>
		/// Uses the timer control end type identifier with Sequence.Class, which is also passed by
		/// the timer control and start factories.
		/// </summary>
		public EnumTimerControlSubProcessEnd(DesignTimeContent content, IDesignTimeWorkflowModel workflowModel) : base(Names.TimerControlEndBlockTypeIdentifier, Torverex.Content.Model.Sequence.Class, content, workflowModel, Feature)
		{
        }


        /// <summary>
        /// Assigns Feature before any instance constructor can pass it to the base.
        /// </summary>
        static EnumTimerControlSubProcessEnd()
        {
            Feature = new HierarchyElement(Names.MiscBlocksCategoryIdentifier, Names.TimerControlSubProcessEndBlockDisplayName
                , 80, 6, string.Empty, Names.TimerControlSubProcessEndBlockDescription, true, true, false);
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string displayName, double x, double y, Guid blockId, Guid endpointId, WorkflowScheduleModes scheduleMode, Guid targetId)
		{
			return new TimerControlSubProcessEndDesignTimeBlock(workflowModel, ManufacturedType, displayName, x, y, blockId, endpointId, scheduleMode, targetId);
		}
	}
}
