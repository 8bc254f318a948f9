/*
 * Creates MultiInputDesignTimeBlock instances for the multi-input block type and exposes a shared
 * Instance bound to a fixed hierarchy entry. Each call forwards the model, position and the three
 * ids to the block constructor.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Registration;

namespace A
{
	/// <summary>
	/// Block factory
	/// </summary>
	internal sealed class MultiInputBlockFactory: DesignTimeBlockFactory
	{
		/// <summary>
		/// The two -1 values differ from the positive numbers the other factories pass at these
		/// positions.
		/// </summary>
		private static readonly HierarchyElement Hierarchy =
			new HierarchyElement(
				"274462bce1f71639fe175de238e1476c",
				"7437e83c1f610664d82005b635aac644",
				-1,
				-1,
				string.Empty,
				"MQTT",
				true,
				true,
				false);

		/// <summary>
		/// The constructor is public, unlike the other factories here, so instances other than
		/// Instance can be created.
		/// </summary>
		public MultiInputBlockFactory()
			: base(MultiInputBlock.Type, Hierarchy)
		{
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static MultiInputBlockFactory Instance = new MultiInputBlockFactory();

		public override bool CreatesInstanceBasedBlocks => false;

		internal override IDesignTimeBlock CreateBlockCore(
			IDesignTimeWorkflowModel workflowModel,
			string blockName,
			double x,
			double y,
			System.Guid moduleId,
			System.Guid uniqueId,
			WorkflowScheduleModes scheduleMode,
			System.Guid instanceId)
		{
			// Forwards the ids in the same order the block constructor declares them. blockName is
			// not used.
			return new MultiInputDesignTimeBlock(workflowModel, x, y, moduleId, uniqueId, scheduleMode, instanceId);
		}
	}
}
