/*
 * Exposes one palette entry that creates HumanCentricPropertyEditorDesignTimeBlock instances. The
 * constructor is private, so the static Instance field is the only way to get the factory. The
 * palette path sits under the Misc category and is initialised before Instance because static
 * fields initialise in declaration order. CreateBlockCore passes the position, identifiers and
 * schedule settings straight to the block.
 */
using System;
using Torverex.Devices.Configuration;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	/// <summary>The factory/palette element that creates <see cref="HumanCentricPropertyEditorDesignTimeBlock"/> instances.</summary>
	internal sealed class HumanCentricPropertyEditorDesignTimeBlockFactory : DesignTimeBlockFactory
	{
		#region Constructor

		private HumanCentricPropertyEditorDesignTimeBlockFactory()
			: base(HumanCentricPropertyEditorBlock.Type, palettePath)
		{
		
		}
		#endregion

		#region Interface members

		/// <summary>Human Centric Lighting blocks are not anchored to device layouts and thus are only represented as a single <see cref="DesignTimeBlockFactory.ManufacturedType" /> instance.</summary>
		public override bool CreatesInstanceBasedBlocks => false;
		#endregion

		#region Private fields

		private static readonly HierarchyElement palettePath = new
		(
			Strings.Misc, HumanCentricPropertyEditorBlock.Type.Identifier,
			60,
			6,
			string.Empty,
			HumanCentricPropertyEditorBlock.Type.DisplayName,
			true,
			true,
			false
		);
		#endregion

		/// <summary>
		/// Must stay below palettePath: static initialisers run in textual order, and if this one
		/// came first the constructor would pass a null palette path to the base.
		/// </summary>
		public static HumanCentricPropertyEditorDesignTimeBlockFactory Instance = new ();

		internal override IDesignTimeBlock CreateBlockCore(
			IDesignTimeWorkflowModel containingModel,
			string designTimeKey,
			double x,
			double y,
			Guid id,
			Guid instanceId,
			WorkflowScheduleModes workflowScheduleMode,
			Guid scheduleId)
		{
			return new HumanCentricPropertyEditorDesignTimeBlock(
				containingModel,
				x,
				y,
				id,
				instanceId,
				workflowScheduleMode,
				scheduleId
			);
		}
	}
}
