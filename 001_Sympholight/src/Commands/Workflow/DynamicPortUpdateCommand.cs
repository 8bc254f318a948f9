/*
 * Replaces the dynamic port list of a human centric lighting block with ports for a given channel
 * list, and can undo it. The constructor performs the update at once by calling ExecuteCore, then
 * sets a flag so the next ExecuteCore call only clears that flag. Later calls, such as a redo, run
 * the update again. Each run snapshots the whole block and every connection it reports before
 * changing ports. UnExecuteCore empties the port list, reloads the snapshot and reconnects the
 * saved connections whose ports can be found.
 */
using System;
using System.Collections.Generic;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Command to update the dynamic ports of a human centric lighting block.
    /// </summary>
    internal sealed class DynamicPortUpdateCommand : AbstractCommand
    {
        private readonly Guid _blockIdentifier;
        private readonly IDesignTimeWorkflowModel _model;
        private readonly IList<int> _channelsList;
        private readonly List<PersistentWorkflowConnection> _connectionsDeleted;
        /// <summary>
        /// Full persistent snapshot of the block taken just before the last port update;
        /// UnExecuteCore loads it back.
        /// </summary>
        private PersistentWorkflowBlock _previousPersistentBlock;
        /// <summary>
        /// False by default, so the ExecuteCore call in the constructor runs in full; it is set to
        /// true afterwards so exactly one following call is skipped.
        /// </summary>
        private bool first;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPortUpdateCommand" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="blockIdentifier">The block identifier.</param>
        /// <param name="channelsList">The channels list.</param>
        /// <param name="focus">The focus.</param>
        public DynamicPortUpdateCommand(IDesignTimeWorkflowModel model, Guid blockIdentifier, IList<int> channelsList, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _blockIdentifier = blockIdentifier;
            _channelsList = channelsList;
            _model = model;
            _connectionsDeleted = new List<PersistentWorkflowConnection>();
            ExecuteCore();
            first = true;
        }

        protected override void ExecuteCore()
        {
            if(first)
            {
                first = false;
                return;
            }

            HumanCentricLightingDesignTimeBlock block = FindHumanCentricLightingBlockInModel();
            if (block == null)
            {
                return;
            }

        _connectionsDeleted.Clear();
        var deletedConnections = new HashSet<IDesignTimeConnection>();
        // Every connection reported by the snapshot is kept, with no filter by port, unlike the
        // network block mark command.
        _previousPersistentBlock = PersistentModelWriter.SavePersistentBlock(block, deletedConnections);
            foreach (IDesignTimeConnection connection in deletedConnections)
            {
                _connectionsDeleted.Add(PersistentModelWriter.SavePersistentConnection(connection));
            }

            block.UpdateDynamicPortList(_channelsList);
        }

        protected override void UnExecuteCore()
        {
            HumanCentricLightingDesignTimeBlock block = FindHumanCentricLightingBlockInModel();
            if (block == null)
            {
                return;
            }

            // The block is first updated with an empty channel list and only then given the saved
            // snapshot, so the reload starts from a block without the channel-based ports.
            var emptyChannelsList = new List<int>();
            block.UpdateDynamicPortList(emptyChannelsList);
            block.LoadPersistentBlock(_previousPersistentBlock);

            // Ends on this block are found on the reloaded block and the other ends in their own
            // blocks; a connection is recreated only when both ports are found.
            foreach (PersistentWorkflowConnection deletedConnection in _connectionsDeleted)
            {
                IDesignTimePort inport = null;
                IDesignTimePort outport = null;
                if (deletedConnection.InBlockId == _blockIdentifier)
                {
                    inport = block.FindPortByIdentifier(deletedConnection.InPortIdentifier);
                    IDesignTimeBlock outBlock = _model.FindBlockByBlockId(deletedConnection.OutBlockId);
                    if (outBlock != null)
                    {
                        outport = outBlock.FindPortByIdentifier(deletedConnection.OutPortIdentifier);
                    }
                }
                else if (deletedConnection.OutBlockId == _blockIdentifier)
                {
                    outport = block.FindPortByIdentifier(deletedConnection.OutPortIdentifier);
                    IDesignTimeBlock inBlock = _model.FindBlockByBlockId(deletedConnection.InBlockId);
                    if (inBlock != null)
                    {
                        inport = inBlock.FindPortByIdentifier(deletedConnection.InPortIdentifier);
                    }
                }

                if (inport != null && outport != null)
                {
                    inport.Connect(outport);
                }
            }
        }

        /// <summary>
        /// Searches only blocks of the human centric lighting type, casting each one, and returns
        /// the first whose Id matches, or null when none does; both command methods then return
        /// without changes.
        /// </summary>
        private HumanCentricLightingDesignTimeBlock FindHumanCentricLightingBlockInModel()
        {
            var blockList = _model.GetBlocksByType(HumanCentricLightingBlock.Type);
            HumanCentricLightingDesignTimeBlock block = null;
            for (int i = 0; i < blockList.Count; i++)
            {
                var hclBlock = (HumanCentricLightingDesignTimeBlock)blockList[i];

                if (hclBlock.Id == _blockIdentifier)
                {
                    block = hclBlock;
                    break;
                }
            }

            return block;
        }
    }
}
