/*
 * Undoable command that sets the channel-count attribute of one DMX bus and restores the count it
 * had before the first execution, refreshing the editor's canvas connections around each change.
 */
using Sympholight.Undo;
using SympholightCore.Interfaces.DMX.Topology;
using SympholightCore.Topology;
using System;

namespace Sympholight.Editor.Undo
{
    public class ChangeUniverseLengthCommand : AbstractCommand
    {
        private readonly AddressEditor _editor;
        private readonly Guid _busId;
        private int _oldLength;
        private readonly int _newLength;
        /// <summary>
        /// True until the first execute; it keeps a redo from overwriting _oldLength with the
        /// length that execute itself set.
        /// </summary>
        private bool _firstEntry;

        public ChangeUniverseLengthCommand(Guid universeID, int length, AddressEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            _busId = universeID;
            _newLength = length;
            _firstEntry = true;
        }

        protected override void ExecuteCore()
        {
            Bus bus = _editor.Model.GetBus(_busId);
            _editor.GetWires();
            if (_firstEntry)
            {
                _oldLength = bus.GetAttributeValue(DmxBus.AttributeChannels);
                _firstEntry = false;
            }
            // The refresh with true runs before the attribute change and the plain refresh after
            // it, in both execute and undo.
            _editor.RefreshCanvasConnections(true);
            bus.SetAttributeValue(DmxBus.AttributeChannels, _newLength);
            _editor.RefreshCanvasConnections();
        }

        protected override void UnExecuteCore()
        {
            _editor.RefreshCanvasConnections(true);
            _editor.Model.GetBus(_busId).SetAttributeValue(DmxBus.AttributeChannels, _oldLength);
            _editor.RefreshCanvasConnections();
        }
    }
}
