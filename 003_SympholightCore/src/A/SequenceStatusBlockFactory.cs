namespace A
{
	/// <summary>
	/// Design-time factory of the sequence status block: offers one block per sequence of the show's
	/// content. The block's type is the stand-in type its runtime factory registers too (the
	/// block's ports are not in this source tree).
	/// </summary>
	internal class SequenceStatusBlockFactory : SympholightCore.Workflow.Model.DesignTimeContentObjectBlockFactory
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public SequenceStatusBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(SympholightCore.Workflow.Model.StandInBlockTypes.Get("SequenceStatus"), Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceStatusBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid scheduleInstance)
		{
			return new ContentTargetDesignTimeBlock(designTimeWorkflowModel, this.ManufacturedType, name, left, top, tabView, blockId, scheduleModes, scheduleInstance);
		}

		static SequenceStatusBlockFactory()
		{
			SequenceStatusBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(31360), 80, 6, string.Empty, EHC.H(31383), true, true, false);
		}
	}
}
