using SympholightCore.Workflow.Model;
using Sympholight.PropertyEditor.WorkflowModel;
using Sympholight.PropertyEditor.WorkflowModel.Schemas;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;

namespace Sympholight.PropertyEditor.WorkflowModel
{
    /// <summary>
    /// The target, undo manager and focus delegate are passed to the base unchanged.
    /// </summary>
    internal sealed class InterchangeableContentDataProxy : WorkflowDesignTimeDataProxy       {
        public InterchangeableContentDataProxy(IDesignTimeDataTypeChangable target,
            ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, undoRedoManager, focus)      { content = (IInterchangeableInputContent)target; this.undoRedoManager = undoRedoManager; this.focus = focus; }

        private readonly IInterchangeableInputContent content;
        private readonly ICommandManager undoRedoManager;
        private readonly CommandManager.FocusDelegate focus;
        /// <summary>
        /// Reads the type of the block input that holds the target. A new type is recorded as a
        /// command on the block, so it can be undone.
        /// </summary>
        public override InterchangeableInputType CurrentContentType { get { return Input.CurrentContentType; } set { if (value != Input.CurrentContentType) undoRedoManager.RecordCommand(new ChangeWorkflowInputTypeCommand(content.Owner.Owner, Input, value, focus)); } } 

        private IDesignTimeInterchangeableInput Input => content.Owner.FindInputByIdentifier(content.Identifier);
    }
}
