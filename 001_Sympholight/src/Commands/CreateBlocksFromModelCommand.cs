/*
 * Fills a shared clipboard-data object with copies of chosen blocks from a design-time model, and
 * puts back its earlier content on undo. The constructor snapshots the state into oldState, and
 * UnExecuteCore copies that snapshot back after clearing. ExecuteCore clears the state and handles
 * each id in turn. A template block becomes a new template instance, and a regular block is copied
 * under a fresh Guid; either way, the connections on its ports go into one set. At the end it
 * keeps only the connections whose two port owners are among the saved ids, and rewrites their
 * port ids through the map built for template inputs and outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Commands.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands
{
    internal sealed class CreateBlocksFromModelCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel model;
        /// <summary>
        /// Shared with the caller: execute and undo clear and refill this same instance rather than
        /// replacing it.
        /// </summary>
        private readonly A.WorkflowClipboardData state;
        /// <summary>
        /// Copy made in the constructor, before any execute, and restored by undo.
        /// </summary>
        private readonly A.WorkflowClipboardData oldState;
        /// <summary>
        /// Own list of the ids, so later changes to the caller's sequence do not affect it, and
        /// blocks are saved in the order given.
        /// </summary>
        private readonly List<Guid> blocksIds;
        private readonly bool createTemplates;

        #region Constructors

        public CreateBlocksFromModelCommand(IDesignTimeWorkflowModel model, A.WorkflowClipboardData state, IEnumerable<Guid> blocksIds, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.model = model;
            this.state = state;
            this.oldState = new A.WorkflowClipboardData(state);
            this.blocksIds = new List<Guid>(blocksIds);
            // This flag is always true here, so execute clears the state and then always runs
            // the copying branch below.
            this.createTemplates = true;
        }

        #endregion

        #region AbstractCommand overrides

        protected override void ExecuteCore()
        {
            // First clear the state from possibly existing mix of old and new format
            state.Clear();

            if (this.createTemplates)
            {
                HashSet<IDesignTimeConnection> connections = new HashSet<IDesignTimeConnection>();
                HashSet<Guid> createdInstanceIds = new HashSet<Guid>();
                // Maps the ids of input and output blocks inside each saved template to their ids
                // in the new instance; used at the end to rewrite connection port ids.
                Dictionary<Guid, Guid> oldIdToNewIdMap = new Dictionary<Guid, Guid>();

                // Save all template blocks and their old ids
                for (int i = 0; i < this.blocksIds.Count; i += 1)
                {
                    // A missing id throws; blocks saved for earlier ids stay in the state, which
                    // was already cleared.
                    IDesignTimeBlock block = model.FindBlockByBlockId(this.blocksIds[i]);
                    if (block == null)
                    {
                        throw new InvalidOperationException(String.Format("The block with ID: '{0}' could not be found and could not be saved.", this.blocksIds[i]));
                    }

                    // Unwrap all templates
                    if (block.Type == TemplateBlock.Type)
                    {
                        IPersistentWorkflowTemplate newTemplate = PersistentModelWriter.SavePersistentTemplate(model, block.Id);
                        // GetNewInstance yields the template that goes into the state, while
                        // newTemplate stays as the plain save and supplies the old ids below.
                        IPersistentWorkflowTemplate template = RenameMapUtilities.GetNewInstance(newTemplate, newTemplate.TemplateBlockId, newTemplate.TemplateId, block.ShowTab);

                        // Registers the template block id from the save, so connections whose
                        // owner has this id pass the final filter.
                        createdInstanceIds.Add(newTemplate.TemplateBlockId);
                        this.state.Templates.Add(template);

                        // Map old id to new id
                        for (int b = 0; b < newTemplate.Blocks.Count; b += 1)
                        {
                            PersistentWorkflowBlock design_block = newTemplate.Blocks[b];
                            if (design_block.Type == TemplateInput.Type.Identifier || design_block.Type == TemplateOutput.Type.Identifier)
                            {
                                // Pairs blocks by position, which relies on the new instance
                                // keeping the block order of newTemplate. Dictionary.Add throws if
                                // the same old id is mapped twice, for example when one template
                                // id is listed twice.
                                PersistentWorkflowBlock new_block = template.Blocks[b];

                                oldIdToNewIdMap.Add(design_block.Id, new_block.Id);
                            }
                        }

                        // Save connections inside the template - pretty much the equivalent of this.state.Connections.Add
                        CreateBlocksFromModelCommand.SaveDesignTimeBlockConnections(block, connections);
                    }
                    else
                    {
                        // The 'regular' block - no change
                        PersistentWorkflowBlock newBlock = PersistentModelWriter.SavePersistentBlock(block, connections);
                        // The id of the saved block, not the fresh Guid given to the copy, is what
                        // the connection filter below compares owner ids with.
                        createdInstanceIds.Add(newBlock.Id);
                        // The copy placed in the state gets a new Guid, so it does not share its
                        // id with the saved block.
                        PersistentWorkflowBlock newInstance = new PersistentWorkflowBlock(newBlock) { Id = Guid.NewGuid() };

                        // For types that do not allow several instances on one target, the copy's
                        // TargetId is cleared.
                        if (!block.Type.AllowsMultipleInstancesPerTarget)
                        {
                            newInstance.TargetId = null;
                        }

                        this.state.Blocks.Add(newInstance);
                    }
                }

                foreach (IDesignTimeConnection connection in new HashSet<IDesignTimeConnection>(connections))
                {
                    // A connection from a saved block to a block outside the selection fails this
                    // test and is dropped.
                    if (createdInstanceIds.Contains(connection.InPort.Owner.Id) && createdInstanceIds.Contains(connection.OutPort.Owner.Id))
                    {
                        PersistentWorkflowConnection newConnection = PersistentModelWriter.SavePersistentConnection(connection);
                        // Both port identifiers of the saved connection are rewritten in place
                        // through oldIdToNewIdMap by passing the fields by ref.
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref newConnection.InPortIdentifier, oldIdToNewIdMap);
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref newConnection.OutPortIdentifier, oldIdToNewIdMap);
                        this.state.Connections.Add(newConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Clears and refills the same state object from the snapshot, so undo restores blocks,
        /// templates and connections as they were when the command was built.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // First clear the state from possibly existing mix of old and new format
            state.Clear();

            this.state.Blocks.AddRange(this.oldState.Blocks);
            this.state.Templates.AddRange(this.oldState.Templates);
            this.state.Connections.AddRange(this.oldState.Connections);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Adds every connection on the block's ports, and on interchangeable inputs that currently
        /// hold a port, into the shared set; a connection reached from two ports is kept once.
        /// </summary>
        private static void SaveDesignTimeBlockConnections(IDesignTimeBlock block, HashSet<IDesignTimeConnection> connectionsSet)
        {
            // Save connections
            foreach (IDesignTimePort port in block.Ports)
            {
                foreach (IDesignTimeConnection connection in port.Connections)
                {
                    connectionsSet.Add(connection);
                }
            }

            foreach (IDesignTimeInterchangeableInput input in block.InterchangeableInputs)
            {
                // Inputs holding other content are skipped; only a port's connections are
                // collected.
                if (input.CurrentContentType == InterchangeableInputType.Port)
                {
                    IDesignTimePort port = (IDesignTimePort)input.CurrentContent;
                    foreach (IDesignTimeConnection connection in port.Connections)
                    {
                        connectionsSet.Add(connection);
                    }
                }
            }
        }

        #endregion
    }
}
