using System;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// This command shows or hides a port of a block in the design time model of the workflow.
    /// </summary>
    internal sealed class ChangePortHiddenCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockId;
        private readonly string _portIdentifier;
        private readonly bool _hidden;

        public ChangePortHiddenCommand(IDesignTimeWorkflowModel model, Guid blockId, string portIdentifier, bool hidden, CommandManager.FocusDelegate focus) : base(focus)
        {
            if (model == null) throw new ArgumentNullException("model");
            this._model = model;
            this._blockId = blockId;
            this._portIdentifier = portIdentifier;
            this._hidden = hidden;
        }

        protected override void ExecuteCore()
        {
            GetAttribute().Hidden = this._hidden;
        }

        protected override void UnExecuteCore()
        {
            GetAttribute().Hidden = !this._hidden;
        }

        private PortHiddenAttribute GetAttribute()
        {
            IDesignTimeBlock block = this._model.FindBlockByBlockId(this._blockId);
            IDesignTimePort port = block == null ? null : block.FindPortByIdentifier(this._portIdentifier);
            if (port == null)
            {
                throw new InvalidOperationException("Port not found with Identifier: " + this._portIdentifier);
            }
            return (PortHiddenAttribute)port.GetAttribute(PortHiddenAttribute.AttributeID);
        }
    }
}
