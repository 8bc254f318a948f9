/*
 * Recomputes the addresses and buses along a chain of wires that begins at a given source, as an
 * undoable command. The constructor takes the chain's current addresses and buses from the address
 * editor and keeps the buses in persistent form. ExecuteCore asks the editor to renumber the
 * chain. UnExecuteCore writes the saved buses back into the model, then walks the chain and
 * restores each address and bus.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Editor.AddressMapping;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace Sympholight.Commands.Wires
{
    public class UpdateConnectedAddressesCommand : AbstractCommand
    {
        readonly Editor.AddressEditor _addressEditor;
        readonly Guid _startWireId;
        readonly List<int> _oldAddresses;
        /// <summary>
        /// Index 0 belongs to the first wire's source and index k to the target of the k-th wire;
        /// an entry may be null when there was no bus.
        /// </summary>
        readonly List<PersistentSystemModelBusConnection> _oldBuses;

        public UpdateConnectedAddressesCommand(Editor.AddressEditor addressEditor, Guid startWireId, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _addressEditor = addressEditor;
            _startWireId = startWireId;

            // find start wire
            Wire firstWire = _addressEditor.WireModel.GetWireFromSource(_startWireId);

            // get old values
            List<IBus> busses;
            // Undo state is captured once, at construction, so every undo returns to the state
            // from when the command was created.
            _addressEditor.GetUndoInformation(firstWire, out _oldAddresses, out busses);
            _oldBuses = PersistentModelWriter.SaveBusses(busses);
        }

        protected override void ExecuteCore()
        {
            // find start wire
            Wire firstWire = _addressEditor.WireModel.GetWireFromSource(_startWireId);

            // update the addresses for the wire sequence
            List<int> newAddresses;
            List<IBus> newBusses;
            // The returned lists are not used here; only the editor's changes to the model matter.
            _addressEditor.UpdateConnectedAddresses(firstWire, out newAddresses, out newBusses);
        }

        protected override void UnExecuteCore()
        {
            // find start wire
            Wire firstWire = _addressEditor.WireModel.GetWireFromSource(_startWireId);

            // If the start wire can no longer be found, undo does nothing.
            if (firstWire != null)
            {
                PersistentModelReader modelReader = new PersistentModelReader(_addressEditor.Model);
                PersistentSystemModel systemModel = new PersistentSystemModel();
                systemModel.BusConnections = _oldBuses;
                // The saved bus connections are put back into the model before the accessors below
                // look buses up by ID.
                modelReader.UpdateFromPersistentModel(systemModel);

                int i = 0;
                firstWire.SourceAccessor.StartAddress = _oldAddresses[i];
                if (_oldBuses[i] != null)
                    firstWire.SourceAccessor.Bus = _addressEditor.Model.GetBus(_oldBuses[i].ID);
                else
                    firstWire.SourceAccessor.Bus = null;

                Wire wire = firstWire;
                while (wire != null)
                {
                    // The index moves on before use because index 0 went to the source: with two
                    // wires, the targets take indices 1 and 2, so the lists need one more entry
                    // than there are wires.
                    ++i;
                    wire.TargetAccessor.StartAddress = _oldAddresses[i];
                    if (_oldBuses[i] != null)
                        wire.TargetAccessor.Bus = _addressEditor.Model.GetBus(_oldBuses[i].ID);
                    else
                        wire.TargetAccessor.Bus = null;
                    wire = wire.Next;
                }
            }
        }
    }
}
