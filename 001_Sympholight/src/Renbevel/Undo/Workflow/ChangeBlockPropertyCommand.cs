/*
 * An undoable command that applies one or more property changes to a workflow block found by its
 * id. Execute snapshots the block, and each connection collected while saving it, into did and
 * die, then applies the changes in dic in order. UnExecute loads that snapshot back and reconnects
 * each saved connection whose other end can still be found. A following command for the same block
 * and model, with the same property identifiers, merges into this one, so the first command's
 * snapshot serves as the undo point for the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbevelCore.Workflow.Model;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using RenbevelCore.Workflow.Blocks;
using RenbevelCore.ShowManagement.Persistence.CatalogModel;

namespace Renbevel.Undo.Workflow
{
    public class ChangeBlockPropertyCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel dia;
        private readonly Guid dib;
        private readonly List<BlockPropertyChange> dic;
        /// <summary>
        /// did and die are refilled on every execute, redo included, and read by undo, so undo
        /// restores the state as of the latest execute.
        /// </summary>
        private PersistentWorkflowBlock did;
        private List<PersistentWorkflowConnection> die;

        public ChangeBlockPropertyCommand(
            DesignTimeWorkflowModel model,
            Guid guid,
            String propertyId,
            Object value,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            dic = new List<BlockPropertyChange>();
            this.dia = model;
            this.dib = guid;
            dic.Add(new BlockPropertyChange(propertyId, value));
            // TryToMerge checks this flag on the following command, so both constructors make a
            // new command mergeable into the one before it.
            this.AllowToMergeWithPrevious = true;
        }

        public ChangeBlockPropertyCommand(
            DesignTimeWorkflowModel model,
            Guid guid,
            IList<Tuple<String, Object>> propertyValues,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            dic = new List<BlockPropertyChange>();
            this.dia = model;
            this.dib = guid;

            for (int i = 0; i < propertyValues.Count; i++)
            {
                dic.Add(new BlockPropertyChange(propertyValues[i].Item1, propertyValues[i].Item2));
            }

            this.AllowToMergeWithPrevious = true;
        }

        protected override void ExecuteCore()
        {
            DesignTimeBlock block = dia.FindBlockByBlockId(dib);
            if (block != null)
            {
                // Save original block state.
                did = new PersistentWorkflowBlock();
                die = new List<PersistentWorkflowConnection>();

                // SavePersistentBlock adds the connections to be saved to this set; being a
                // HashSet, a connection added twice is saved only once.
                var hashSet = new HashSet<DesignTimeConnection>();
                if (!block.SavePersistentBlock(did, hashSet))
                {
                    throw new InvalidOperationException(
                        Resources.Resources.ChangeBlockPropertyCommand_ExecuteCore_Unable_to_save_persistent_block__);
                }
                foreach (var conn in hashSet)
                {
                    var conne = new PersistentWorkflowConnection();
                    if (!conn.SavePersistentConnection(conne))
                    {
                        throw new InvalidOperationException(
                            Resources.Resources.ChangeBlockPropertyCommand_ExecuteCore_Unable_to_save_persistent_connection__);
                    }
                    die.Add(conne);
                }

                // Changes are applied only after the whole snapshot succeeded, so a failed save
                // throws before the block is modified.
                for (int i = 0; i < dic.Count; i++)
                {
                    dic[i].Execute(dia, block);
                }
            }
            else
            {
                throw new InvalidOperationException(Resources.Resources.AbstractBlockCommand_ExecuteCore_Invalid_Block_Id__);
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeBlock block = dia.FindBlockByBlockId(dib);
            if (block != null)
            {
                // The block snapshot is loaded before reconnecting, because the ports are looked
                // up on the restored block.
                if (!block.LoadPersistentBlock(did))
                {
                    throw new InvalidOperationException(
                        Resources.Resources.ChangeBlockPropertyCommand_UnExecuteCore_Unable_to_load_persistent_block__);
                }
                // Restore all touching connections.
                for (int i = 0; i < die.Count; i++)
                {
                    var pc = die[i];
                    DesignTimePort inport = null;
                    DesignTimePort outport = null;
                    // Each saved connection is matched by the end that is this block. One whose
                    // other block or port no longer exists is skipped rather than failing the
                    // undo, and one touching neither end is ignored.
                    if (pc.InBlockId == block.Id)
                    {
                        // Local block is a target.
                        inport = block.FindPortByIdentifier(pc.InPortIdentifier);
                        DesignTimeBlock sourceBlock = dia.FindBlockByBlockId(pc.OutBlockId);
                        if (sourceBlock != null)
                        {
                            outport = sourceBlock.FindPortByIdentifier(pc.OutPortIdentifier);
                        }
                    }
                    else if (pc.OutBlockId == block.Id)
                    {
                        // Local block is the source.
                        outport = block.FindPortByIdentifier(pc.OutPortIdentifier);
                        DesignTimeBlock targetBlock = dia.FindBlockByBlockId(pc.InBlockId);
                        if (targetBlock != null)
                        {
                            inport = targetBlock.FindPortByIdentifier(pc.InPortIdentifier);
                        }
                    }

                    if (inport != null && outport != null)
                    {
                        inport.Connect(outport);
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(Resources.Resources.AbstractBlockCommand_ExecuteCore_Invalid_Block_Id__);
            }
        }

        protected override bool CoreCanExecute()
        {
            return dia.FindBlockByBlockId(dib) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo needs only that the block still exists in the model.
            return CoreCanExecute();
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            var pc = followingCommand as ChangeBlockPropertyCommand;

            // Merging requires the same block id, the same model instance and the same number of
            // changes; the loop below then requires the same identifiers in the same order.
            if (pc != null &&
                pc.AllowToMergeWithPrevious &&
                pc.dib == dib &&
                pc.dia == dia && 
                dic.Count == pc.dic.Count)
            {
                // Verify all properties are in the same order and are the same name
                for (int i = 0; i < dic.Count; i++)
                {
                    if (dic[i].Identifier != pc.dic[i].Identifier)
                    {
                        return false;
                    }
                }

                for (int i = 0; i < dic.Count; i++)
                {
                    // Each change takes the following command's value while this command keeps its
                    // own snapshot, so undoing two merged edits restores the value from before the
                    // first edit.
                    dic[i].MergeWithNextValue(pc.dic[i]);
                }
                
                return true;
            }

            return false;
        }

        public override string GetUndoDescription()
        {
            return Resources.Resources.Command_UndoChangeBlockPropertyDescription;
        }

        public override string GetRedoDescription()
        {
            return Resources.Resources.Command_RedoChangeBlockPropertyDescription;
        }

        /// <summary>
        /// Appending a change alters the identifier list, which decides the later commands that
        /// TryToMerge will accept.
        /// </summary>
        public void AddPropertyChange(String identifier, Object value)
        {
            dic.Add(new BlockPropertyChange(identifier, value));
        }
    }
}
