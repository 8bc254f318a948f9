/*
 * Undoable command that sets the Epix flag attribute of one bus, looking the bus up by ID in the
 * editor's model on every call.
 */
using Sympholight.Undo;
using SympholightCore.Interfaces;
using SympholightCore.Interfaces.DMX.Topology;
using SympholightCore.Topology;
using System;

namespace Sympholight.Editor.Undo
{
    public class BusProtocolChangeCommand : AbstractCommand
    {
        private readonly AddressEditor _editor;

        private readonly bool _isEpix;
        private readonly Guid _busId;

        public BusProtocolChangeCommand(Bus bus, bool isEpix, AddressEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _busId = bus.ID;
            _editor = editor;
            _isEpix = isEpix;
        }

        protected override void ExecuteCore()
        {
            Bus bus = _editor.Model.GetBus(_busId);

            bus.SetAttributeValue(DmxBus.AttributeIsEpix, _isEpix);
        }

        protected override void UnExecuteCore()
        {
            Bus bus = _editor.Model.GetBus(_busId);

            // Undo writes the negation of _isEpix rather than a captured earlier value; for isEpix
            // true, undo sets false.
            bus.SetAttributeValue(DmxBus.AttributeIsEpix, _isEpix == false);
        }

        protected override bool CoreCanExecute()
        {
            // Both execute and undo require that a bus with the stored ID still exists.
            return _editor.Model.GetBus(_busId) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }
    }
}
