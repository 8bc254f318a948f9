/*
 * Deletes those of a chosen set of busses that have no device in any role, and puts them back on
 * undo. The constructor keeps only the bus IDs. ExecuteCore looks each bus up again in the system
 * model, writes each unused one out through PersistentModelWriter.SaveBusses, then deletes it.
 * UnExecuteCore hands that saved list to a PersistentModelReader inside one BeginUpdate/EndUpdate
 * pair.
 */
using Sympholight.Commands;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Commands.Wires
{
    /// <summary>
    /// Command to remove all busses from a given list that are unused.
    /// </summary>
    public class RemoveUnusedBussesCommand : AbstractCommand
    {
        private readonly List<Guid> m_BusList;
        private readonly ISystemModel m_SystemModel;
        private List<PersistentSystemModelBusConnection> m_SavedBusses;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoveUnusedBussesCommand(List<IBus> bussesToCheck, ISystemModel systemModel, CommandManager.FocusDelegate focus) : base(focus) {
            // A null list leaves this empty, so execution deletes nothing and saves an empty list.
            m_BusList = new List<Guid>();
            if (bussesToCheck != null) {
                foreach (var bus in bussesToCheck) {
                    m_BusList.Add(bus.ID);
                }
            }
            m_SystemModel = systemModel;
        }

        /// <summary>
        /// Removes busses from the busslist.
        /// </summary>
        protected override void ExecuteCore() {
            PersistentModelWriter writer = new PersistentModelWriter(m_SystemModel);
            // Rebuilt on each execution, so a redo saves only the busses it deletes that time.
            m_SavedBusses = new List<PersistentSystemModelBusConnection>();
            foreach (var busId in m_BusList) {
                var unused = true;
                var bus = m_SystemModel.GetBus(busId);
                // A bus counts as used as soon as one role has any device; a bus with no roles at
                // all stays unused and is deleted.
                foreach(var role in bus.Roles) {
                    if (role.Devices.Any()) {
                        unused = false;
                        break;
                    }
                }
                if (unused) {
                    // The bus is written out before Delete, so the saved entry reflects the bus as
                    // it was in the model.
                    m_SavedBusses.AddRange( PersistentModelWriter.SaveBusses(new List<IBus> {bus}));
                    m_SystemModel.Delete(bus);
                }
            }
        }

        /// <summary>
        /// Restores removed busses.
        /// </summary>
        protected override void UnExecuteCore() {
            PersistentModelReader reader = new PersistentModelReader(m_SystemModel);
            m_SystemModel.BeginUpdate();
            reader.LoadBussesFromPersistenModel(m_SavedBusses);
            m_SystemModel.EndUpdate();
        }
    }
}
