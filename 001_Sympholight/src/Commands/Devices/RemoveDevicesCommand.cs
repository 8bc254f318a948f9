/*
 * Deletes a given set of system devices from the system model after serializing them, and restores
 * them from that serialized copy on undo. Execute keeps only the given devices that the current
 * model contains; undo is allowed only once an execute has produced the copy.
 */
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dmx;
using Sympholight.Commands;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Remove Devices from the Systemmodel
    /// </summary>
    public class RemoveDevicesCommand : AbstractCommand
    {
        #region Private fields
        private readonly ISystemModel systemModel;
        private readonly ISystemDevice[] systemDevices;
        List<PersistentSystemModelDevice> persistentSytemDevices;
        #endregion

        #region Constructors
        public RemoveDevicesCommand(ISystemModel systemModel, ISystemDevice[] devices, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.systemModel = systemModel;
            this.systemDevices = devices;
        }
        #endregion

        #region ICommand overrides

        protected override void ExecuteCore()
        {
            // The set also drops duplicates, so a device listed twice is serialized and deleted
            // once.
            HashSet<ISystemDevice> devicesToDelete = new HashSet<ISystemDevice>(this.systemDevices);

            // get those devices really in the current model (others may be from other shows!!)
            devicesToDelete.IntersectWith(systemModel.Devices);

            ISystemDevice[] devices = devicesToDelete.ToArray();

            // serialize devices for undo
            persistentSytemDevices = PersistentModelWriter.SaveDevices(devices);

            systemModel.Delete(devices);
        }

        protected override void UnExecuteCore()
        {
            var reader = new PersistentModelReader(systemModel);
            reader.LoadDevicesFromPersistentModel(persistentSytemDevices);
        }

        protected override bool CoreCanExecute()
        {
            // A null device array blocks execute; an empty one is allowed.
            return systemDevices != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return persistentSytemDevices != null;
        }
        #endregion
    }
}
