/*
 * Provides a shared factory that builds SimpleDesignTimeBlock instances for the block type WXM.K,
 * placed under a fixed hierarchy entry. Each call creates a new block from the given model,
 * position, ids and schedule mode.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Registration;

namespace A
{
	/// <summary>
	/// Block factory
	/// </summary>
	internal sealed class SimpleBlockFactory: DesignTimeBlockFactory
	{
		private static readonly HierarchyElement Hierarchy =
			new HierarchyElement(
				"308497585a608fe11387dc9f72d7a5fb",
				"\"(",
				110,
				10,
				string.Empty,
				"\"4",
				true,
				true,
				false);

		/// <summary>
		/// The constructor is private, so Instance is the only factory of this type.
		/// </summary>
		private SimpleBlockFactory()
			: base(WXM.K, Hierarchy)
		{
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static SimpleBlockFactory Instance = new SimpleBlockFactory();

		public override bool CreatesInstanceBasedBlocks => false;

		internal override IDesignTimeBlock CreateBlockCore(
			IDesignTimeWorkflowModel workflowModel,
			string blockName,
			double x,
			double y,
			Guid moduleId,
			Guid uniqueId,
			WorkflowScheduleModes scheduleMode,
			Guid instanceId)
		{
			// blockName is not forwarded. The block is created with its position and ids only.
			return new SimpleDesignTimeBlock(workflowModel, x, y, moduleId, uniqueId, scheduleMode, instanceId);
		}
	}
}
