using System;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command can change the mode of a port of a block in the design time workflow.
    /// </summary>
    public class ChangePortModeCommand : AbstractCommand
    {
        /// <summary>
        /// Like the other port commands, it keeps ids instead of the port object, so the port is
        /// found again in the current model on each run.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _portIdentifier;
        private readonly PortMode _newPortMode;
        private readonly PortMode _oldPortMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePortModeCommand"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="port">The port.</param>
        /// <param name="newPortMode">New type of the port.</param>
        /// <param name="focus">The focus.</param>
        public ChangePortModeCommand(IDesignTimeWorkflowModel model, IDesignTimeDataPort port, PortMode newPortMode, CommandManager.FocusDelegate focus) : base(focus)
        {
            // Check the parameter
            if (model == null) throw new ArgumentNullException("model");
            if (port == null) throw new ArgumentNullException("port");

            // Lets repeated mode changes merge into one undo step.
            this.AllowToMergeWithPrevious = true;
            this._model = model;
            this._blockId = port.Owner.Id;
            this._portIdentifier = port.Identifier;
            this._newPortMode = newPortMode;
            // Captured at construction, so undo returns to the mode from before the first execute
            // even after several redo cycles.
            this._oldPortMode = port.CurrentPortMode;
        }

        /// <summary>
        /// Returns a short string showing the effect of the "Undo" operation of execution.
        /// </summary>
        /// <returns>A short string showing the effect of the "Undo" operation of execution.</returns>
        public override string GetUndoDescription()
        {
            return "撤销端口模式修改";
        }

        /// <summary>
        /// Returns a short string showing the effect of the excution.
        /// </summary>
        /// <returns>A short string showing the effect of the excution.</returns>
        public override string GetRedoDescription()
        {
            return "重做端口模式修改";
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            // The port has to be a data port; finding a port of another kind gives the same "not
            // found" exception as a missing one.
            IDesignTimeDataPort port = (newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier)) as IDesignTimeDataPort;
            if (port != null)
            {
                port.CurrentPortMode = this._newPortMode;
            }
            else
            {
                // Throwing here keeps the command from being treated as done when the block or
                // port has gone.
                throw new InvalidOperationException("Port 未找到含标识符: " + this._portIdentifier);
            }
        }

        /// <summary>
        /// Unexecutes this command. 
        /// </summary>
        protected override void UnExecuteCore()
        {
            IDesignTimeBlock newBlock = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimeDataPort port = (newBlock == null ? null : newBlock.FindPortByIdentifier(this._portIdentifier)) as IDesignTimeDataPort;
            if (port != null)
            {
                // Only the mode is restored; connections that a mode change may have touched
                // elsewhere are not saved by this command.
                port.CurrentPortMode = this._oldPortMode;
            }
            else
            {
                throw new InvalidOperationException("Port 未找到含标识符: " + this._portIdentifier);
            }
        }
    }
}
