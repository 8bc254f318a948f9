/*
 * Supplies design-time blocks of type JLM.Type: the shared Instance hands that type and a fixed
 * hierarchy entry to its base, and CreateBlockCore returns a new RLM for each request.
 */
using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class FLM : DesignTimeBlockFactory
	{
		private static readonly HierarchyElement HierarchyElement = new HierarchyElement(OPS.K(57564), OPS.K(88677), 10, 2, string.Empty, OPS.K(88716), true, true, false);

		/// <summary>
		/// Declared after HierarchyElement so that field is already set when the constructor runs.
		/// </summary>
		public static FLM Instance = new FLM();

		private FLM() : base(JLM.Type, FLM.HierarchyElement)
		{
		}

		public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				return false;
			}
		}

		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{
			return new RLM(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance);
		}
	}
}
