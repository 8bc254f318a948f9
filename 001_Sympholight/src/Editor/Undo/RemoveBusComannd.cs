/*
 * Deletes a single bus from the patch editor's system model as an undoable command. Each execute
 * first serializes the bus with the persistent model writer and then deletes it. Undo loads that
 * snapshot back through the persistent model reader.
 */
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.Topology;
using System.Collections.Generic;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Describes a command that, when executed, removes the given busses and allows undo or redo the command
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public class RemoveBusComannd : AbstractCommand
    {
        readonly SystemModel systemModel;
        readonly List<Bus> busses;
        List<PersistentSystemModelBusConnection> savedBusses;

        public RemoveBusComannd(Bus bus, PatchEditor patchEditor, CommandManager.FocusDelegate focus) : base(focus)
        {
            systemModel = patchEditor.SystemModel;
            busses = new List<Bus> { bus };
        }

        protected override void ExecuteCore()
        {
            PersistentModelWriter persistentModelWriter = new PersistentModelWriter(systemModel);
            // The snapshot is taken before deletion, while the bus is still in the model. It is
            // retaken on every redo.
            savedBusses = persistentModelWriter.SaveBusses(busses);

            //Remove the busses
            for (int i = 0; i < busses.Count; i++)
            {
                Bus bus = busses[i];
                systemModel.Delete(bus);
            }
        }

        protected override void UnExecuteCore()
        {
            PersistentModelReader persistentModelReader = new PersistentModelReader(systemModel);
            // Restores the bus from the snapshot taken by the most recent execute.
            persistentModelReader.LoadBussesFromPersistenModel(savedBusses);
        }
    }
}
