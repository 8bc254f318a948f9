namespace A
{
	/// <summary>
	/// Design-time factory of the mutex group block: offers one block per mutex group of the show's
	/// content. The block's type is MutexGroupDescriptor's, which its runtime factory
	/// (MutexRuntimeBlockFactory) makes too.
	/// </summary>
	internal sealed class MutexGroupBlockFactory : SympholightCore.Workflow.Model.DesignTimeContentObjectBlockFactory
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public MutexGroupBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(SympholightCore.Workflow.Blocks.Flow.Sequence.MutexGroupDescriptor.Descriptor, Torverex.Content.Model.MutexGroup.Class, designTimeContent, designTimeWorkflowModel, MutexGroupBlockFactory.hierarchyElement)
		{
		}

		/// <summary>
		/// Stated here as in the other copies of this factory: blocks are made per mutex group
		/// instance.
		/// </summary>
		public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				return true;
			}
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid tabView, System.Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid scheduleInstance)
		{
			return new ContentTargetDesignTimeBlock(designTimeWorkflowModel, this.ManufacturedType, name, left, top, tabView, blockId, scheduleModes, scheduleInstance);
		}

		static MutexGroupBlockFactory()
		{
			MutexGroupBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(29976), 80, 10, string.Empty, EHC.H(106466), true, true, false);
		}
	}
}
