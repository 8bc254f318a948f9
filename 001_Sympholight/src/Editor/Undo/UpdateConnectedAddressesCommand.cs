/*
 * An undoable recomputation of addresses along a chain of wires linked through Next, starting at
 * the wire with the given source ID. AddressEditor performs the update and returns the previous
 * start addresses and buses, one entry per chain position. Undo walks the same chain and writes
 * those values back.
 */
using System.Collections.Generic;
using Sympholight.Editor.AddressMapping;
using SympholightCore.Topology;
using Sympholight.Undo;

namespace Sympholight.Editor.Undo
{
    public class UpdateConnectedAddressesCommand : AbstractCommand
    {
        readonly AddressEditor _addressEditor;
        readonly Wire _startWire;

        List<int> _oldAddresses;
        List<Bus> _oldBus;

        public UpdateConnectedAddressesCommand(AddressEditor addressEditor, System.Guid startWireId, CommandManager.FocusDelegate focus) : base(focus)
        {
            _addressEditor = addressEditor;
            _startWire = _addressEditor.WireModel.GetWireFromSource(startWireId);
        }

        protected override void ExecuteCore()
        {
            _addressEditor.UpdateConnectedAddresses(_startWire, out _oldAddresses, out _oldBus);
        }

        protected override void UnExecuteCore()
        {
            if (_startWire == null) return;

            // Entry 0 restores both the start wire's source accessor and its target accessor.
            var index = 0;

            _startWire.SourceAccessor.StartAddress = _oldAddresses[index];
            _startWire.SourceAccessor.Bus = _oldBus[index];
            var tw = _startWire;
            // Each wire in the chain uses the next entry, so a three-wire chain reads entries 0 to
            // 2. The lists must hold at least one entry per wire.
            while (tw != null)
            {
                tw.TargetAccessor.StartAddress = _oldAddresses[index];
                tw.TargetAccessor.Bus = _oldBus[index];
                tw = tw.Next;
                index++;
            }
        }
    }
}
