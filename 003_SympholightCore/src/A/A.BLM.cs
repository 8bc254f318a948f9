/*
 * Supplies design-time blocks of type NLM.Type: the shared Instance passes that type and a fixed
 * hierarchy entry to its base, and CreateBlockCore answers each request with a new VLM.
 */
using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class BLM : DesignTimeBlockFactory
	{
		private static readonly HierarchyElement HierarchyElement = new HierarchyElement(OPS.K(64815), OPS.K(89090), 70, 10, string.Empty, OPS.K(89115), true, true, false);

		/// <summary>
		/// Declared after HierarchyElement on purpose, since static fields initialize in textual
		/// order and the private constructor reads that field.
		/// </summary>
		public static BLM Instance = new BLM();

		private BLM() : base(NLM.Type, BLM.HierarchyElement)
		{
		}

		public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				return false;
			}
		}

		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid id, Guid hyperlinkBlockId, WorkflowScheduleModes scheduleMode, Guid semanticBlockId)
		{
			return new VLM(workflowModel, x, y, id, hyperlinkBlockId, scheduleMode, semanticBlockId);
		}
	}
}
