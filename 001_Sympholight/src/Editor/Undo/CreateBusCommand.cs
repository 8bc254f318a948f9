/*
 * Undoable command that adds a bus of a given type to the patch editor under a generated name and
 * removes it again on undo.
 */
using Sympholight.Undo;
using SympholightCore.Interfaces.DMX.Topology;
using SympholightCore.Interfaces.Dali.Topology;
using SympholightCore.Topology;
using System;
using System.Linq;

namespace Sympholight.Editor.Undo
{
    public class CreateBusCommand : AbstractCommand
    {
        private readonly PatchEditor _editor;
        private readonly BusType _type;
        private readonly Guid _busId;

        public CreateBusCommand(PatchEditor editor, BusType type, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            _type = type;
            // The ID is made once here, so redo recreates a bus with the same ID that undo then
            // removes.
            _busId = Guid.NewGuid();
        }

        protected override void ExecuteCore()
        {
            String typeString;
            if (_type == DmxBus.Type)
            {
                typeString = "DMX Bus";
            }
            else if (_type == DaliLineBus.Type)
            {
                typeString = "DALI Line";
            }
            else
            {
                typeString = "Unknown";
            }
            // The name is the type label plus one more than the number of existing buses of this
            // type, counted at execute time: with two DMX buses present it becomes "DMX Bus3".
            String name = typeString + (_editor.SystemModel.Busses.Count(TypeMatches) + 1);

            _editor.Insert(_type, _busId, name, 0);
        }

        protected override void UnExecuteCore()
        {
            _editor.RemoveBus(_busId);
        }

        private bool TypeMatches(Bus bus)
        {
            return bus.Type == _type;
        }
    }
}
