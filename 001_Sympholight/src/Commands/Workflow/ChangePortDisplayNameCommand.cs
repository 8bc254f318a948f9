using System;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the display name of a port in the design time model of the workflow.
    /// </summary>
    internal sealed class ChangePortDisplayNameCommand : AbstractCommand
    {
        /// <summary>
        /// The block id and port identifier are stored instead of the port itself, so each run
        /// finds the port again after the model has been rebuilt.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _portIdentifier;
        private readonly string _newDisplayName;
        private readonly string _oldDisplayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePortDisplayNameCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="port">The port.</param>
        /// <param name="newDisplayName">New display name of the port.</param>
        /// <param name="focus">The focus.</param>
        public ChangePortDisplayNameCommand(IDesignTimeWorkflowModel model, IDesignTimePort port, string newDisplayName, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (port == null) throw new ArgumentNullException("port");

            // Lets this rename merge with the previous command, so a run of edits can become one
            // undo step.
            AllowToMergeWithPrevious = true;
            this._model = model;
            this._blockId = port.Owner.Id;
            this._portIdentifier = port.Identifier;
            // The new name is not checked; null or empty is passed on to the port as it is.
            this._newDisplayName = newDisplayName;
            // Read before the rename is applied, so undo gets back the name as it was when the
            // command was created.
            this._oldDisplayName = port.DisplayName;
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销端口显示名称修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Excute" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Excute" operation of execution.</returns>
        public override string GetRedoDescription()
        {
            return "重做端口显示名称修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            // Any port kind is accepted here, unlike the data-type and mode commands, which need a
            // data port.
            IDesignTimePort port = newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier);
            if (port != null)
            {
                port.DisplayName = this._newDisplayName;
            }
            else
            {
                // An exception, not a silent skip, keeps the undo history from recording a rename
                // that never took place.
                throw new InvalidOperationException("Port not found with Identifier: " + this._portIdentifier);
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimePort port = newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier);
            if (port != null)
            {
                // Undo uses the same lookup, so it fails in the same way if the block or port has
                // gone.
                port.DisplayName = this._oldDisplayName;
            }
            else
            {
                throw new InvalidOperationException("Port not found with Identifier: " + this._portIdentifier);
            }
        }
    }
}
