using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Sympholight.Editor;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Provides a command for changing the protocol of the provided dmx bus.
    /// </summary>
    public class BusProtocolChangeCommand : AbstractCommand
    {
        /// <summary>
        /// Only the bus id is kept, so the command finds the current bus object in the editor's
        /// model each time it runs.
        /// </summary>
        public BusProtocolChangeCommand(IBus bus, bool isEpix, AddressEditor editor, CommandManager.FocusDelegate focus) : base(focus)
        {
            this._universeID = bus.ID;
            this._editor = editor;
            this._isEpix = isEpix;
        }
        
        /// <summary>
        /// Performs the change command.
        /// </summary>
        protected override void ExecuteCore()
        {
            this._editor.Model.GetBus(this._universeID).SetAttributeValue<bool>(DmxBus.AttributeIsEpix, this._isEpix);
        }

        /// <summary>
        /// Performs an undo command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo writes the opposite flag, not a captured previous value; this restores the
            // prior state only if the bus did not already hold the requested value.
            this._editor.Model.GetBus(this._universeID).SetAttributeValue<bool>(DmxBus.AttributeIsEpix, !this._isEpix);
        }
        
        protected override bool CoreCanExecute()
        {
            // If the bus has been deleted in the meantime, the command can be neither done nor
            // undone.
            return this._editor.Model.GetBus(this._universeID) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return this.CoreCanExecute();
        }

        private readonly AddressEditor _editor;
        /// <summary>
        /// The id of the universe to change.
        /// </summary>
        private readonly Guid _universeID;
        /// <summary>
        /// True if the universe should be changed to epix
        /// </summary>
        private readonly bool _isEpix;
        
    }
}
