using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Endpoints.Engine
{
	/// <summary>
	/// Creates the runtime side of the GlassTouch IR interface block for its design-time block,
	/// bound to the block's target device.
	/// </summary>
	internal sealed class GlassTouchInfraredRuntimeBlockFactory : DeviceRuntimeBlockFactory
	{
		public GlassTouchInfraredRuntimeBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, FunctionalInterfaceProvider functionalInterfaceProvider)
			: base(Model.GlassTouchInfraredBlock.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			var designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as GlassTouchInfraredDesignTimeBlock;
			if (designTimeBlock == null)
			{
				return null;
			}
			var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
			return new Endpoints.GlassTouchInfraredBlock(workflowModel, initializationTarget, ManufacturedType, devicesManager, blockId, configuration, scheduleMode, parentId, targetId);
		}
	}
}
