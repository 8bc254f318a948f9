/*
 * Deletes a bus from the system model, first saving its connections with PersistentModelWriter so
 * undo can restore them with PersistentModelReader. Only the bus ID is kept from the constructor;
 * each execute looks the bus up again and resets busConnections, so undo after an execute that
 * found no bus does nothing.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace Sympholight.Commands.Devices
{
    public class RemoveBusComannd : AbstractCommand
    {
        #region Private fields
        private readonly ISystemModel systemModel;
        private readonly Guid busGuid;
        private IBus bus;
        private List<PersistentSystemModelBusConnection> busConnections;

        #endregion

        #region Constructors
        public RemoveBusComannd(IBus bus, ISystemModel systemModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.systemModel = systemModel;
            // The bus object passed in must be non-null, since its ID is read here.
            busGuid = bus.ID;
        }
        #endregion

        #region ICommand overrides

        protected override void ExecuteCore()
        {
            bus = systemModel.GetBus(busGuid);
            busConnections = null;

            // Save all connections to the bus, cause they will be removed
            if (bus != null)
            {
                busConnections = PersistentModelWriter.SaveBusses(new [] {bus});
                systemModel.Delete(bus);
            }
        }

        protected override void UnExecuteCore()
        {
            if (busConnections != null)
            {
                // Restore connections
                new PersistentModelReader(systemModel).LoadBussesFromPersistenModel(busConnections);
            }
        }

        #endregion
    }
}
