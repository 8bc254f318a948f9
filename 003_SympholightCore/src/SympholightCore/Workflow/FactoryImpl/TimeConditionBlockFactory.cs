/*
 * Creates time-condition design-time blocks for TimeConditionBlock.Type under a fixed hierarchy
 * element. The IDateTimeProvider given to the constructor is kept and passed to every block this
 * factory creates.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.FactoryImpl
{
	internal sealed class TimeConditionBlockFactory : DesignTimeBlockFactory
	{
		private readonly IDateTimeProvider dateTimeProvider;
		public TimeConditionBlockFactory(IDateTimeProvider dateTimeProvider)
			: base(TimeConditionBlock.Type, hierarchyElement)
		{
			this.dateTimeProvider = dateTimeProvider;
		}

		/// <summary>
		/// Static fields are initialized before any instance constructor runs, so the base call
		/// receives this element even though it is declared below the constructor.
		/// </summary>
		private static readonly HierarchyElement hierarchyElement = new HierarchyElement(
			A.OPS.K(57669),
			A.OPS.K(96928),
			50,
			2,
			string.Empty,
			A.OPS.K(97009),
			true,
			true,
			false);

		public override bool CreatesInstanceBasedBlocks => false;

		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid ownerId)
		{
			return new TimeConditionDesignTimeBlock(model, x, y, id, parentId, scheduleMode, ownerId, dateTimeProvider);
		}
	}
}
