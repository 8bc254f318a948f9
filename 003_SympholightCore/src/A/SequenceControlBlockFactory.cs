namespace A
{
	/// <summary>
	/// Design-time factory of the sequence control block (the class of A/ZNB.cs): offers one block per
	/// sequence of the show's content. Its block type is the one of the built runtime
	/// Workflow/Blocks/Render/SequenceControl (play, stop, pause, resume, finish, opacity).
	/// </summary>
	internal sealed class SequenceControlBlockFactory : SympholightCore.Workflow.Model.DesignTimeContentObjectBlockFactory
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public SequenceControlBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(SympholightCore.Workflow.Blocks.Render.SequenceControl.SequenceControl.Descriptor, Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceControlBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid scheduleInstance)
		{
			return new ContentTargetDesignTimeBlock(designTimeWorkflowModel, this.ManufacturedType, name, left, top, tabView, blockId, scheduleModes, scheduleInstance);
		}

		static SequenceControlBlockFactory()
		{
			SequenceControlBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(30155), 80, 4, string.Empty, EHC.H(30186), true, true, false);
		}
	}
}
