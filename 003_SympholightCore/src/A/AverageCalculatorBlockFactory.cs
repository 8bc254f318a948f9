/*
 * Supplies design-time instances of the average calculator block through a single shared factory.
 * The factory is bound to AverageCalculatorBlock.Type and a fixed palette hierarchy entry. Each
 * request builds a new AverageCalculatorDesignTimeBlock with the caller's model, position and ids.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
	/// <inheritdoc />
	/// <summary>
	/// Block factory
	/// </summary>
	internal sealed class AverageCalculatorBlockFactory: DesignTimeBlockFactory
	{
		private static readonly HierarchyElement Hierarchy =
			new HierarchyElement(
				"3ee95803flaa9ez885d0c6d31c379a02",
				"61d830af0f64136d200a65d5bdd9624c",
				40,
				12,
				string.Empty,
				"\"5",
				true,
				true,
				false);

		/// <summary>
		/// The constructor is private, so Instance is the only factory of this type.
		/// </summary>
		private AverageCalculatorBlockFactory()
			: base(AverageCalculatorBlock.Type, Hierarchy)
		{
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static AverageCalculatorBlockFactory Instance = new AverageCalculatorBlockFactory();

		public override bool CreatesInstanceBasedBlocks => false;

		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string blockName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{
			// Uses the block constructor that takes no name, so blockName is not passed on.
			return new AverageCalculatorDesignTimeBlock(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance);
		}
	}
}
