using SympholightCore.Workflow.Model;
using Sympholight.PropertyEditor.WorkflowModel;
using Sympholight.PropertyEditor.WorkflowModel.Schemas;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.WorkflowModel
{
    /// <summary>
    /// The target, undo manager and focus delegate are passed to the base unchanged.
    /// </summary>
    internal sealed class InterchangeableContentDataProxy : WorkflowDesignTimeDataProxy       {
        public InterchangeableContentDataProxy(IDesignTimeDataTypeChangable target,
            ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, undoRedoManager, focus)      {      }

        private InterchangeableInputType currentContentType;
        /// <summary>
        /// The setter only stores the chosen type in a field. It raises no change notification and
        /// records no undo step.
        /// </summary>
        public override InterchangeableInputType CurrentContentType { get { return currentContentType; } set { currentContentType = value; } } 
    }
}
