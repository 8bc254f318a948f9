namespace A
{
	/// <summary>
	/// Design-time factory of the sequence trigger point block: offers one block per trigger point of a sequence of the show's
	/// content. The block's type is the stand-in type its runtime factory registers too (the
	/// block's ports are not in this source tree).
	/// </summary>
	internal class SequenceTriggerPointBlockFactory : SympholightCore.Workflow.Model.DesignTimeContentObjectBlockFactory
	{
		/// <summary>
		/// Assigned only in the static constructor, which C# runs before the first instance
		/// constructor, so the base constructor call always receives the built element.
		/// </summary>
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public SequenceTriggerPointBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(SympholightCore.Workflow.Model.StandInBlockTypes.Get("TriggerPoint"), Torverex.Content.Model.SequenceTriggerPoint.Class, designTimeContent, designTimeWorkflowModel, SequenceTriggerPointBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid scheduleInstance)
		{
			return new ContentTargetDesignTimeBlock(designTimeWorkflowModel, this.ManufacturedType, name, left, top, tabView, blockId, scheduleModes, scheduleInstance);
		}

		static SequenceTriggerPointBlockFactory()
		{
			SequenceTriggerPointBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(29520), 80, 8, string.Empty, EHC.H(29547), true, true, false);
		}
	}
}
