/*
 * Deletes system devices from the patch editor's model as an undoable command. Execute keeps only
 * the devices still present in the model, snapshots them, and deletes them. Undo reloads that
 * snapshot.
 */
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.Topology;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Describes a command that, when executed, removes the given devices and allows undo or redo the command
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public class RemoveDevicesCommand : AbstractCommand
    {
        readonly PatchEditor patchEditor;
        readonly SystemDevice[] devices;
        List<PersistentSystemModelDevice> savedDevices;

        public RemoveDevicesCommand(PatchEditor patchEditor, SystemDevice[] devices, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.patchEditor = patchEditor;
            this.devices = devices;
        }

        #region Undo Methods

        protected override void ExecuteCore()
        {
            // Filters against the model's current devices, so devices already gone are neither
            // saved nor deleted. For example, three given devices with one already removed leads
            // to two being saved and deleted.
            var intersectedDevices = new HashSet<SystemDevice>(devices);
            intersectedDevices.IntersectWith(patchEditor.SystemModel.Devices);
            var devicesToDelete = intersectedDevices.ToArray();

            savedDevices = patchEditor.SystemModel.SaveDevicesToPersistentModel(devicesToDelete);
            patchEditor.SystemModel.Delete(devicesToDelete);
        }
        protected override void UnExecuteCore()
        {
            patchEditor.SystemModel.LoadDevicesToPersistentModel(savedDevices);
        }

        #endregion Undo Methods
        /// <summary>
        /// Execution needs a device array; an empty array is allowed.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            return this.devices != null;
        }
        /// <summary>
        /// Undo is possible only after an execute has stored a snapshot.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return this.savedDevices != null;
        }

    }
}
