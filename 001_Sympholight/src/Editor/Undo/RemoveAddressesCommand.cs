/*
 * Removes every wire connection of the given devices as an undoable command, snapshotting what it
 * destroys so undo can rebuild it. Wires are captured before the removal by querying each device
 * as source and as target. Chains are captured from the ChainsChanged events raised while the
 * update closes. Undo recreates both snapshots in one wire model update.
 */
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Commands;
using SympholightCore.ShowManagement.Persistence.WireModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Commands.Wires
{
    public class RemoveAddressesCommand : AbstractCommand
    {
        private readonly IList<Guid> devices;
        private readonly WireModel wireModel;

        /// <summary>
        /// Snapshots of removed wires and chains. They are cleared at the start of every execute,
        /// so a redo captures fresh state.
        /// </summary>
        private readonly List<PersistentWire> oldWires;
        private readonly List<PersistentChain> oldChains;
        /// <summary>
        /// Set of wire IDs already snapshotted. It exists only while ExecuteCore runs and is null
        /// at all other times.
        /// </summary>
        private List<Guid> recordedOldWires;

        public RemoveAddressesCommand(IList<Guid> devices, WireModel wireModel, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.devices = devices;
            this.wireModel = wireModel;

            this.oldWires = new List<PersistentWire>();
            this.oldChains = new List<PersistentChain>();
        }

        protected override void ExecuteCore()
        {
            oldChains.Clear();
            oldWires.Clear();
            recordedOldWires = new List<Guid>();
            //Let's record all chains and wires affected by this operation
            for (int i = 0; i < devices.Count; i++)
            {
                Guid id = devices[i];

                // A wire between two listed devices, such as A to B, is returned both as A's
                // source wire and as B's target wire; RecordWire keeps only the first copy.
                RecordWire(wireModel.GetWireFromTarget(id));
                RecordWire(wireModel.GetWireFromSource(id));
            }
            wireModel.BeginUpdate();

            for (int i = 0; i < devices.Count; i++)
            {
                Guid id = devices[i];
                wireModel.ClearAllWireConnections(id);
            }

            // The handler is attached only around EndUpdate, so only chain changes raised while
            // the update closes are recorded. The instance overload matches the event's signature,
            // not the static list-filling helper.
            wireModel.ChainsChanged += RecordChains;

            wireModel.EndUpdate();
            wireModel.ChainsChanged -= RecordChains;

            recordedOldWires = null;
        }

        private void RecordWire(Wire wire)
        {
            // Skips null results from devices that have no wire on that side, and skips IDs
            // already recorded.
            if (wire != null && !recordedOldWires.Contains(wire.ID))
            {
                recordedOldWires.Add(wire.ID);
                PersistentWire persistentWire = new PersistentWire()
                {
                    ID = wire.ID,
                    Chain = wire.ChainID,
                    Source = wire.SourceID,
                    Target = wire.TargetID
                };
                oldWires.Add(persistentWire);
            }
        }

        private static void RecordChains(IList<IChain> chains, IList<PersistentChain> list)
        {
            for (int i = 0; i < chains.Count; i++)
            {
                IChain chain = chains[i];

                PersistentChain persistentChain = new PersistentChain()
                {
                    ID = chain.ID,
                    Layout = chain.Layout.ID,
                    StartWire = chain.StartWire.ID

                };
                list.Add(persistentChain);
            }
        }

        private void RecordChains(object sender, ChainEventArgs e)
        {
            ChainAction action = e.Action;
            // Only removed chains are kept; other chain actions are ignored.
            if (action == ChainAction.Removed)
            {
                RecordChains(e.OldChains, oldChains);
            }
        }

        protected override void UnExecuteCore()
        {
            wireModel.BeginUpdate();
            wireModel.RecreatePersistentWires(oldChains, oldWires);
            wireModel.EndUpdate();
        }
    }
}
