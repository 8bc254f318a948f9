using System;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the value of a standard block property.
    /// </summary>
    public class ChangeBlockPropertyStandardValueCommand : AbstractCommand
    {
        /// <summary>
        /// The command keeps the block id and property identifier rather than the property object,
        /// so each run looks the property up again in the model that is current at that time.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _propertyIdentifier;
        private readonly object _newValue;

        /// <summary>
        /// Captured once in the constructor, so undo restores the value as it was when the command
        /// was created, not when it last ran.
        /// </summary>
        private readonly object _oldValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeBlockPropertyStandardValueCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="property">The property.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="focus">The focus.</param>
        public ChangeBlockPropertyStandardValueCommand(IDesignTimeWorkflowModel model, IDesignTimeBlockProperty property, object newValue, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (property == null) throw new ArgumentNullException("property");

            // Lets this edit merge with the command before it, so a run of edits to one value can
            // become a single undo step.
            AllowToMergeWithPrevious = true;
            this._model = model;
            this._blockId = property.Owner.Id;
            this._propertyIdentifier = property.Identifier;
            this._newValue = newValue;
            // Read before any change is applied; if the constructor ran after the new value was
            // set, undo would restore the new value.
            this._oldValue = property.Value;
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销属性值修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the excution.
        /// </summary>
        /// <returns>A short string showing the effect of the excution.</returns>
        public override string GetRedoDescription()
        {
            return "重做属性值修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // A missing block and a missing property both end in the same exception below.
            IDesignTimeBlock pblock = _model.FindBlockByBlockId(this._blockId);
            IDesignTimeBlockProperty property = pblock == null ? null : pblock.FindPropertyByIdentifier(this._propertyIdentifier);
            if (property != null)
            {
                property.Value = this._newValue;
            }
            else
            {
                // The command fails loudly instead of doing nothing, so the undo history never
                // records a change that was not made.
                throw new InvalidOperationException("Properties for commend is wrong! PropertyIdentifier: " + this._propertyIdentifier);
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeBlock pblock = _model.FindBlockByBlockId(this._blockId);
            IDesignTimeBlockProperty property = pblock == null ? null : pblock.FindPropertyByIdentifier(this._propertyIdentifier);
            if (property != null)
            {
                // Undo uses the same lookup as execute, so it also throws if the block or property
                // is gone.
                property.Value = this._oldValue;
            }
            else
            {
                throw new InvalidOperationException("Properties for commend is wrong! PropertyIdentifier: " + this._propertyIdentifier);
            }
        }
    }
}
