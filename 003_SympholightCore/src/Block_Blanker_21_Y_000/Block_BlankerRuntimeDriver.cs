/*
 * Creates runtime blocks for the blanker descriptor, giving each new block the content, show-file
 * manager and engine core this factory received. The design-time workflow model is used only to
 * find the block's target id.
 */
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.ShowManagement.Persistence;
using Torverex.OldRenderEngine.Engine.Core;

namespace Block_Blanker_21_Y_000
{
	internal sealed class  Block_BlankerRuntimeDriver: RuntimeBlockFactory
	{
		#region Fields
		private readonly RuntimeContent _runtimeContent;

		private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

		private readonly ShowFileManager _showFileManager;

		private readonly EngineCore _engineCore;
		#endregion // Fields

		#region Constructors and Destructors
		public Block_BlankerRuntimeDriver(RuntimeContent runtimeContent, IDesignTimeWorkflowModel designTimeWorkflowModel, ShowFileManager showFileManager, EngineCore engineCore) :
			base(Constants.BlockDescriptor)
		{
			_runtimeContent = runtimeContent;
			_designTimeWorkflowModel = designTimeWorkflowModel;
			_showFileManager = showFileManager;
			_engineCore = engineCore;
		}
		#endregion // Constructors and Destructors

		#region Overriden methods
		internal override RuntimeBlock CreateRuntimeBlock(
				  RuntimeWorkflowModel workflowModel
				  , INotifyInitialized owner
				  , Guid blockId
				  , object blockTag
				  , WorkflowScheduleModes scheduleMode
				  , Guid scheduleId)
		{
			Block_BlankerRuntimeBlock runtimeBlock = null;
			// If the design-time model has no block with this id, no runtime block is built and
			// the method returns null.
			var designTimeBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId);
			if (designTimeBlock != null)
			{
				runtimeBlock = new Block_BlankerRuntimeBlock(workflowModel, owner, _runtimeContent, blockId, blockTag, _showFileManager, _engineCore, designTimeBlock.TargetId, scheduleMode, scheduleId);
			}

			return runtimeBlock;
		}
		#endregion // Overriden methods
	} // class Block_BlankerRuntimeDriver
}
