/*
 * Supplies the palette entry and the creation step for HumanCentricLightingDesignTimeBlock, and
 * hands every block it creates the date-time provider it was given. The base factory receives
 * HumanCentricLightingBlock.Type together with a static palette path. Each CreateBlockCore call
 * builds one block from the caller's position, identifiers and schedule settings.
 */
using System;
using Torverex.Base.Utils;
using Torverex.Contracts;
using Torverex.Devices;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	/// <summary>The factory/palette element that creates <see cref="HumanCentricLightingDesignTimeBlock"/> instances.</summary>
	internal sealed class HumanCentricLightingDesignTimeBlockFactory : DesignTimeBlockFactory
	{
		/// <summary>
		/// Shared by every block this factory creates; it is stored as given, with no null check.
		/// </summary>
		private readonly IDateTimeProvider dateTimeProvider;
		#region Constructor

		public HumanCentricLightingDesignTimeBlockFactory(IDateTimeProvider dateTimeProvider) :
			base(HumanCentricLightingBlock.Type, palettePath)
		{
			this.dateTimeProvider = dateTimeProvider;
		}
		#endregion

		#region Interface members

		/// <summary>Human Centric Lighting blocks are not anchored to device layouts and thus are only represented as a single <see cref="ManufacturedType"/> instance.</summary>
		public override bool CreatesInstanceBasedBlocks => false;
		#endregion

		#region Private fields

		/// <summary>
		/// Static, so it is built once, before any factory instance exists, and the constructor can
		/// pass it to the base class.
		/// </summary>
		private static readonly HierarchyElement palettePath = new
		(
			SympholightCore.Workflow.Properties.Strings.CategoryKey_Schedule, HumanCentricLightingBlock.Type.Identifier,
			70,
			6,
			string.Empty,
			HumanCentricLightingBlock.Type.DisplayName,
			true,
			true,
			false
		);
		#endregion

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
			return new HumanCentricLightingDesignTimeBlock(
				containingModel,
				x,
				y,
				id,
				instanceId,
				workflowScheduleMode,
				scheduleId,
				dateTimeProvider
			);
		}
	}
}
