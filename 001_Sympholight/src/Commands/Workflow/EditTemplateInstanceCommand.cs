/*
 * Opens a template instance block for editing as an undoable command. It saves the block's
 * local-changes property first, so undo can close the instance and restore that value.
 */
using System;
using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
	public class EditTemplateInstanceCommand : AbstractCommand
	{

		public EditTemplateInstanceCommand(IDesignTimeWorkflowModel model, Guid blockId, CommandManager.FocusDelegate focus) : base(focus)
		{
			this.model = model;
			this.blockId = blockId;
		}

		protected override void ExecuteCore()
		{
			// The block must exist, because the result is used without a null check here and in
			// undo.
			IDesignTimeBlock block = this.model.FindBlockByBlockId(this.blockId);
			this.hadLocalChanges = block.GetPropertyValue(TemplateBlock.InstanceHasLocalChangesProperty);
			this.model.OpenTemplateInstanceForEditing(this.blockId);
			// Set after opening, to a value that comes from an OF.IQ lookup.
			block.SetPropertyValue(TemplateBlock.InstanceHasLocalChangesProperty, OF.IQ(92667) != 0);
		}

		protected override void UnExecuteCore()
		{
			this.model.CloseTemplateInstance(this.blockId);
			this.model.FindBlockByBlockId(this.blockId).SetPropertyValue(TemplateBlock.InstanceHasLocalChangesProperty, this.hadLocalChanges);
		}

		private readonly IDesignTimeWorkflowModel model;

		private readonly Guid blockId;

		private bool hadLocalChanges;
	}
}
