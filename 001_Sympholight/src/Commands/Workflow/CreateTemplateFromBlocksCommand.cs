namespace Sympholight.Commands.Workflow
{
    using Sympholight.Commands;
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Persistence;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Command used to containerize an existing <see cref="IDesignTimeBlock"/> into a newly created <see cref="IWorkflowTemplateModel"/>.
    /// </summary>
    internal sealed class CreateTemplateFromBlocksCommand : AbstractCommand
    {
        /// <summary>
        /// The workflow model.
        /// </summary>
        private readonly IDesignTimeWorkflowModel workflowModel;

        /// <summary>
        /// List that will store persistent blocks in order to revert to the previous step.
        /// </summary>
        private readonly List<PersistentWorkflowBlock> persistentBlocks;

        /// <summary>
        /// List that will store templates in order to revert to the previous step.
        /// </summary>
        private readonly List<IPersistentWorkflowTemplate> persistentTemplates;

        /// <summary>
        /// List that will store persistent blocks' connections in order to revert to the previous step.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> persistentConnections;

        /// <summary>
        /// List that will store persistent blocks' signal flags in order to revert to the previous step.
        /// </summary>
        private readonly List<PersistentWorkflowSignalFlag> persistentSignalFlags;

        /// <summary>
        /// This holds the shared persistent data that undo fills with the post-execution state and
        /// execute clears again.
        /// </summary>
        private readonly RevertableCreateTemplateFromBlock persistentDataPriorToExecution;

        /// <summary>
        /// This is a copy of the data taken when the command is built, so undo can put those
        /// entries back after execute cleared the shared data.
        /// </summary>
        private readonly RevertableCreateTemplateFromBlock persistentDataAfterExecution;

        /// <summary>
        /// A copy of the shared data as filled by the first execute, so redo can put it back.
        /// </summary>
        private RevertableCreateTemplateFromBlock persistentDataOfExecution;

        private readonly List<Guid> blockIdsToCombine;

        /// <summary>
        /// A flag indicating if the execute command succeeded once and can be reverted.
        /// </summary>
        private bool hasSucceeded;

        /// <summary>
        /// The block ids are copied into a list of our own, so later changes to the caller's
        /// sequence do not affect redo.
        /// </summary>
        public CreateTemplateFromBlocksCommand(IDesignTimeWorkflowModel model, RevertableCreateTemplateFromBlock persistentData, IEnumerable<Guid> blocksToCombine, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.workflowModel = model;
            this.persistentDataPriorToExecution = persistentData;
            this.persistentDataAfterExecution = new RevertableCreateTemplateFromBlock(persistentData);
            this.blockIdsToCombine = new List<Guid>(blocksToCombine);

            // A template is not yet added in the model if this command has not been executed
            this.persistentBlocks = new List<PersistentWorkflowBlock>();
            this.persistentTemplates = new List<IPersistentWorkflowTemplate>();
            this.persistentConnections = new List<PersistentWorkflowConnection>();
            this.persistentSignalFlags = new List<PersistentWorkflowSignalFlag>();


            this.hasSucceeded = false;
        }

        /// <summary>
        /// The body of the command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // First, remove the persistent created instances.
            this.persistentDataPriorToExecution.Clear();

            // The first run snapshots and removes the blocks. A redo only removes them again,
            // using the snapshots taken on the first run.
            if (!this.hasSucceeded)
            {
                Dictionary<Guid, Guid> originalBlockInstanceIdToBlockIdMapping = new Dictionary<Guid, Guid>();
                HashSet<IDesignTimeConnection> addedConnections = new HashSet<IDesignTimeConnection>();
                for (int i = 0; i < this.blockIdsToCombine.Count; i++)
                {
                    // Get the block from its id.
                    IDesignTimeBlock initialBlock = this.workflowModel.FindBlockByBlockId(this.blockIdsToCombine[i]);
                    if (initialBlock == null)
                    {
                        throw new InvalidOperationException(string.Format("No block found in the workflow model for id '{0}'.", this.blockIdsToCombine[i]));
                    }

                    // Template blocks are saved as whole templates, including their inner blocks,
                    // instead of as single blocks.
                    if (initialBlock.Type == TemplateBlock.Type)
                    {
                        // Save the template as a persistent block and templates.
                        IPersistentWorkflowTemplate template = PersistentModelWriter.SavePersistentTemplate(this.workflowModel, initialBlock.Id);
                        // The instance keeps the original ids, so reloading it restores the same
                        // template block.
                        IPersistentWorkflowTemplate newTemplateInstance = template.GetNewInstance(template.TemplateBlockId, template.TemplateId, template.TabId);
                        this.persistentTemplates.Add(template);
                        this.persistentDataPriorToExecution.Templates.Add(newTemplateInstance);

                        // initialize rename map from template to keep track of templates' blocks under template.
                        for (int j = 0; j < template.Blocks.Count; j++)
                        {
                            PersistentWorkflowBlock templateBlock = template.Blocks[j];
                            // Only input and output blocks are mapped from original id to instance
                            // id. This relies on the new instance's blocks being in the same order
                            // as the template's.
                            if (templateBlock.Type == TemplateInput.Type.Identifier || templateBlock.Type == TemplateOutput.Type.Identifier)
                            {
                                PersistentWorkflowBlock newPersistentBlock = newTemplateInstance.Blocks[j];
                                // Add throws if the same block id appears twice, for example if
                                // one template is listed twice in blockIdsToCombine.
                                originalBlockInstanceIdToBlockIdMapping.Add(templateBlock.Id, newPersistentBlock.Id);
                            }
                        }
                    }
                    else
                    {
                        // Save the copied block as a persistent block.
                        PersistentWorkflowBlock persistentBlock = PersistentModelWriter.SavePersistentBlock(initialBlock, addedConnections);
                        this.persistentBlocks.Add(persistentBlock);
                        this.persistentDataPriorToExecution.Blocks.Add(DataCloningUtilities.Clone(persistentBlock));
                    }

                    // Only flags on output ports are saved, so undo can recreate them before the
                    // blocks that reference them.
                    for (int j = 0; j < initialBlock.Ports.Count; j++)
                    {
                        IDesignTimePort port = initialBlock.Ports[j];
                        if (port.Direction == PortDirection.Out)
                        {
                            for (int k = 0; k < port.SignalFlags.Count; k++)
                            {
                                ISignalFlag canvasSignalFlag = this.workflowModel.GetSignalFlag(port.SignalFlags[k]);
                                this.persistentSignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(canvasSignalFlag));
                            }
                        }
                    }
                }

                // The set is iterated through a copy of itself.
                HashSet<IDesignTimeConnection> originalConnections = new HashSet<IDesignTimeConnection>(addedConnections);
                foreach (IDesignTimeConnection connection in originalConnections)
                {
                    PersistentWorkflowConnection persistentConnection = PersistentModelWriter.SavePersistentConnection(connection);
                    // Port identifiers that point at template input or output blocks are rewritten
                    // to the instance's block ids.
                    RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref persistentConnection.InPortIdentifier, originalBlockInstanceIdToBlockIdMapping);
                    RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref persistentConnection.OutPortIdentifier, originalBlockInstanceIdToBlockIdMapping);
                    this.persistentConnections.Add(persistentConnection);
                    this.persistentDataPriorToExecution.Connections.Add(DataCloningUtilities.Clone(persistentConnection));
                }

                // Removal happens in a second pass, after everything has been saved, so the saving
                // never reads a block that is already gone.
                for (int i = 0; i < this.blockIdsToCombine.Count; i++)
                {
                    IDesignTimeBlock initialBlock = this.workflowModel.FindBlockByBlockId(this.blockIdsToCombine[i]);

                    // Remove subtabs if it's a template block
                    if (initialBlock.Type == TemplateBlock.Type)
                    {
                        // This counts down because RemoveDesignTimeBlock shrinks Blocks while the
                        // loop runs.
                        for (int j = this.workflowModel.Blocks.Count - 1; j >= 0; j--)
                        {
                            if (this.workflowModel.Blocks[j].ShowTab == initialBlock.Id)
                            {
                                this.workflowModel.RemoveDesignTimeBlock(this.workflowModel.Blocks[j]);
                            }
                        }
                    }

                    // Remove elements from canvas.
                    this.workflowModel.RemoveDesignTimeBlock(initialBlock);
                }

                // This is set only after every block was saved and removed, so a failure part way
                // through leaves the next run on the first-run path.
                this.persistentDataOfExecution = new RevertableCreateTemplateFromBlock(this.persistentDataPriorToExecution);
                this.hasSucceeded = true;
            }
            else
            {
                // Perform the operation we had previously undone
                this.persistentDataPriorToExecution.Blocks.AddRange(this.persistentDataOfExecution.Blocks);
                this.persistentDataPriorToExecution.Templates.AddRange(this.persistentDataOfExecution.Templates);
                this.persistentDataPriorToExecution.Connections.AddRange(this.persistentDataOfExecution.Connections);
                for (int i = 0; i < this.persistentBlocks.Count; i++)
                {
                    // A block that is already gone is skipped, so a redo tolerates partly removed
                    // state.
                    IDesignTimeBlock block = this.workflowModel.FindBlockByBlockId(this.persistentBlocks[i].Id);
                    if (block != null)
                    {
                        this.workflowModel.RemoveDesignTimeBlock(block);
                    }
                }

                // Cleanup model to place it as it was prior to command execution
                for (int i = 0; i < this.persistentTemplates.Count; i++)
                {
                    for (int j = 0; j < this.persistentTemplates[i].Blocks.Count; j++)
                    {
                        IDesignTimeBlock block = this.workflowModel.FindBlockByBlockId(this.persistentTemplates[i].Blocks[j].Id);
                        if (block != null)
                        {
                            this.workflowModel.RemoveDesignTimeBlock(block);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undo of the command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Restore model
            this.persistentDataPriorToExecution.Clear();
            // Undo refills the shared data from the copy taken at construction.
            this.persistentDataPriorToExecution.Blocks.AddRange(this.persistentDataAfterExecution.Blocks);
            this.persistentDataPriorToExecution.Templates.AddRange(this.persistentDataAfterExecution.Templates);
            this.persistentDataPriorToExecution.Connections.AddRange(this.persistentDataAfterExecution.Connections);

            // Re-add blocks
            for (int i = 0; i < this.persistentSignalFlags.Count; i++)
            {
                PersistentModelReader.LoadPersistentSignalFlag(this.workflowModel, this.persistentSignalFlags[i], new List<IDesignTimePort>());
            }

            for (int i = 0; i < this.persistentBlocks.Count; i++)
            {
                // RevertConnectionLinks runs after each block is loaded. A connection comes back
                // only once both of its ends exist, so connections to a block loaded later are
                // made at that later time.
                IDesignTimeBlock addedBlock = PersistentModelReader.LoadPersistentBlock(this.workflowModel, this.persistentBlocks[i], false);
                if (addedBlock != null)
                {
                    this.RevertConnectionLinks(addedBlock);
                }
            }

            for (int i = 0; i < this.persistentTemplates.Count; i++)
            {
                IDesignTimeBlock addedBlock = PersistentModelReader.LoadPersistentTemplate(this.workflowModel, this.persistentTemplates[i]);
                if (addedBlock != null)
                {
                    this.RevertConnectionLinks(addedBlock);
                }
            }
        }

        /// <summary>
        /// Reverts all connections affecting the block passed as a parameter
        /// </summary>
        /// <param name="addedBlock">block for which we revert connections links</param>
        private void RevertConnectionLinks(IDesignTimeBlock addedBlock)
        {
            // In case we are re-adding, we revert connections.
            foreach (PersistentWorkflowConnection connection in this.persistentConnections)
            {
                IDesignTimePort addedPort = null;
                IDesignTimePort originalPort = null;
                // When the added block is the input end, the other end is looked up through
                // OutBlockId, and the reverse in the other branch. The variable name outputBlock
                // is used for both cases.
                if (connection.InBlockId == addedBlock.Id)
                {
                    addedPort = addedBlock.FindPortByIdentifier(connection.InPortIdentifier);
                    IDesignTimeBlock outputBlock = this.workflowModel.FindBlockByBlockId(connection.OutBlockId);
                    if (outputBlock != null)
                    {
                        originalPort = outputBlock.FindPortByIdentifier(connection.OutPortIdentifier);
                    }
                }
                else if (connection.OutBlockId == addedBlock.Id)
                {
                    originalPort = addedBlock.FindPortByIdentifier(connection.OutPortIdentifier);
                    IDesignTimeBlock outputBlock = this.workflowModel.FindBlockByBlockId(connection.InBlockId);
                    if (outputBlock != null)
                    {
                        addedPort = outputBlock.FindPortByIdentifier(connection.InPortIdentifier);
                    }
                }

                // A connection is skipped when either port cannot be found, for example when its
                // other end has not been loaded yet.
                if (addedPort != null && originalPort != null)
                {
                    this.RevertConnection(connection.SignalFlagId, addedPort, originalPort);
                }
            }
        }

        /// <summary>
        /// Recreate connection from persistent data.
        /// </summary>
        /// <param name="persistedSignalFlagId">persistent data informing us about signal flag.</param>
        /// <param name="input">input port</param>
        /// <param name="output">input port</param>
        private void RevertConnection(Guid persistedSignalFlagId, IDesignTimePort input, IDesignTimePort output)
        {
            // Guid.Empty means a direct wire. Otherwise the input is linked to the existing flag.
            // This relies on the flag having been loaded beforehand.
            if (persistedSignalFlagId == Guid.Empty)
            {
                input.Connect(output);
            }
            else
            {
                ISignalFlag canvasSignalFlag = this.workflowModel.GetSignalFlag(persistedSignalFlagId);
                input.AddSignalFlag(canvasSignalFlag.Id);

                for (int i = 0; i < canvasSignalFlag.Connections.Count; i++)
                {
                    IDesignTimeConnection connection = canvasSignalFlag.Connections[i];
                    if (connection.InPort == input && connection.OutPort == output)
                    {
                        // connection is still there
                        break;
                    }
                }
            }
        }
    }
}
