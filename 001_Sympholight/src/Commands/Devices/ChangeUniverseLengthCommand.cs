/*
 * Sets a universe's channel count, with undo. It looks the bus up by id on every run and does
 * nothing to it if the bus is missing. The original capacity is captured only once, so redos do
 * not overwrite it. Each attribute write is wrapped in calls to the editor's SetBatchUpdate.
 */
using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Sympholight.Editor;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Provides a command for editing the length of a universe.
    /// </summary>
    public class ChangeUniverseLengthCommand : AbstractCommand
    {
        public ChangeUniverseLengthCommand(Guid universeID, int length, AddressEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._editor = editor;
            this._universeID = universeID;
            this._length = length;
            this._beforeEdit = true;
        }

        /// <summary>
        /// Performs the change length command.
        /// </summary>
        protected override void ExecuteCore()
        {
            IBus universe = this._editor.Model.GetBus(this._universeID);
            // Only the first execute records the original capacity; later redos keep it. If the
            // bus is missing on that first run, the flag is still cleared and _oldCapacity stays
            // 0.
            if (this._beforeEdit)
            {
                if (universe != null)
                    this._oldCapacity = universe.GetAttributeValue<int>(DmxBus.AttributeChannels);
                this._beforeEdit = false;
            }
            // In ExecuteCore the SetBatchUpdate calls happen even when the universe is null,
            // whereas UnExecuteCore makes them only when the bus exists.
            this._editor.SetBatchUpdate(true);
            if (universe != null)
                universe.SetAttributeValue<int>(DmxBus.AttributeChannels, this._length);
            this._editor.SetBatchUpdate();
        }

        /// <summary>
        /// Performs an undo command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            IBus universe = this._editor.Model.GetBus(this._universeID);
            if (universe != null)
            {
                this._editor.SetBatchUpdate(false);
                // Restores the capacity recorded on the first execute, not the capacity from
                // before the latest redo.
                universe.SetAttributeValue<int>(DmxBus.AttributeChannels, this._oldCapacity);
                this._editor.SetBatchUpdate();
            }
        }

        /// <summary>
        /// The length to change to.
        /// </summary>
        private readonly int _length;
        
        /// <summary>
        /// The id of the universe to change.
        /// </summary>
        private readonly Guid _universeID;
        
        private readonly AddressEditor _editor;
        
        private int _oldCapacity;
        
        private bool _beforeEdit;
    }
}
