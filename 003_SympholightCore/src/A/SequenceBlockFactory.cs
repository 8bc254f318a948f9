namespace A
{
	/// <summary>
	/// Design-time factory of the sequence block (the class of A/ZNB.cs): offers one block per
	/// sequence of the show's content. Its block type and block are the built sequence renderer's
	/// (Workflow/Blocks/Outputs: SequenceRendererType, SequenceRendererBlock).
	/// </summary>
	internal sealed class SequenceBlockFactory : SympholightCore.Workflow.Model.DesignTimeContentObjectBlockFactory
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public SequenceBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(SympholightCore.Workflow.Blocks.Outputs.SequenceRendererType.Type, Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid scheduleInstance)
		{
			return new SympholightCore.Workflow.Blocks.Outputs.SequenceRendererBlock(designTimeWorkflowModel, this.ManufacturedType, name, left, top, tabView, blockId, scheduleModes, scheduleInstance);
		}

		static SequenceBlockFactory()
		{
			SequenceBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(30707), 80, 2, string.Empty, EHC.H(30740), true, true, false);
		}
	}
}
