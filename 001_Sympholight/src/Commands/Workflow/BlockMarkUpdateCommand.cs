/*
 * Rewrites the group and port configuration of a network sender or receiver block, and can undo it
 * by restoring the old settings and the connections lost from dynamic ports. ExecuteCore encodes
 * the requested groups and ports into comma-separated property strings. It snapshots the block
 * with PersistentModelWriter to learn its connections, applies the new strings inside one update
 * bracket, and keeps persistent copies of the affected connections. UnExecuteCore writes the saved
 * property strings back. It then reconnects each recorded connection whose two ports can still be
 * found by identifier. Blocks of any other type pass through ExecuteCore without property changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SympholightCore.Workflow.Model;
using Sympholight.Workflow.NetworkUI;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// Command to update block marks.
    /// </summary>
    internal sealed class BlockMarkUpdateCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Guid _blockIdentifier;
        /// <summary>
        /// These two fields hold the block's groups and ports property values from before the last
        /// ExecuteCore, for sender and receiver blocks alike, and UnExecuteCore writes them back.
        /// </summary>
        private string _previousSenderGroupsMark;
        private string _previousSenderPortsMark;
        /// <summary>
        /// Each entry is a port name and a direction flag; true is written with the prefix
        /// "output", false with "input".
        /// </summary>
        private readonly List<Tuple<string, bool>> _marks;
        private readonly List<string> _groups;
        /// <summary>
        /// Persistent copies of connections on the block's former dynamic ports; ExecuteCore clears
        /// the list first, so a redo does not keep entries from an earlier run.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> _connectionsDeleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockMarkUpdateCommand" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="blockId">The block identifier.</param>
        /// <param name="focus">The focus.</param>
        /// <param name="marks">The marks.</param>
        /// <param name="groups">The groups.</param>
        public BlockMarkUpdateCommand(IDesignTimeWorkflowModel model, Guid blockId, CommandManager.FocusDelegate focus, List<Tuple<string, bool>> marks, List<string> groups)
            : base(focus)
        {
            _model = model;
            _blockIdentifier = blockId;
            _marks = marks;
            _groups = groups;

            _connectionsDeleted = new List<PersistentWorkflowConnection>();
        }

        protected override void ExecuteCore()
        {
            IDesignTimeBlock block = _model.FindBlockByBlockId(_blockIdentifier);
            if (block != null)
            {
                _connectionsDeleted.Clear();
                var deletedConnections = new HashSet<IDesignTimeConnection>();
                // The set starts empty and only this call receives it, so every connection
                // examined below comes from this snapshot step.
                PersistentModelWriter.SavePersistentBlock(block, deletedConnections);
                // Each group is UTF-8 encoded, then Base64 encoded, and the results are joined
                // with commas; Base64 output contains no comma, so the separator stays
                // unambiguous. Example: ["A", "B"] gives "QQ==,Qg==". An empty list yields an
                // empty string, which also keeps Aggregate, which has no seed here, away from an
                // empty sequence, where it would throw.
                string marks = _groups.Count == 0 ? string.Empty : _groups.Select(group => Convert.ToBase64String(Encoding.UTF8.GetBytes(group))).Aggregate((current, next) => current + "," + next);
                // Same scheme with a direction prefix before each Base64 name: ("A", true) becomes
                // "outputQQ==", so ("A", true) and ("B", false) give "outputQQ==,inputQg==".
                string ports = _marks.Count == 0 ? string.Empty : _marks.Select(mark => (mark.Item2 ? "output" : "input") + Convert.ToBase64String(Encoding.UTF8.GetBytes(mark.Item1))).Aggregate((current, next) => current + "," + next);
                List<IDesignTimePort> dynamicPorts = block.Ports.Where(p => p.PortDescriptor is DynamicPortDescriptor).ToList();

                // Both property writes happen inside a single BeginUpdate/EndUpdate pair, so the
                // block receives the groups and ports values as one change.
                block.BeginUpdate();
                if (block.Type == NetworkSenderBlock.Type)
                {
                    // The old values are read before being overwritten; they are the only record
                    // UnExecuteCore has of the previous configuration.
                    _previousSenderGroupsMark = block.GetPropertyValue(NetworkSenderBlock.ConfiguredGroups);
                    _previousSenderPortsMark = block.GetPropertyValue(NetworkSenderBlock.ConfiguredPorts);

                    block.SetPropertyValue(NetworkSenderBlock.ConfiguredGroups, marks);
                    block.SetPropertyValue(NetworkSenderBlock.ConfiguredPorts, ports);
                }
                else if (block.Type == NetworkReceiverBlock.Type)
                {
                    _previousSenderGroupsMark = block.GetPropertyValue(NetworkReceiverBlock.ConfiguredGroups);
                    _previousSenderPortsMark = block.GetPropertyValue(NetworkReceiverBlock.ConfiguredPorts);

                    block.SetPropertyValue(NetworkReceiverBlock.ConfiguredGroups, marks);
                    block.SetPropertyValue(NetworkReceiverBlock.ConfiguredPorts, ports);
                }

                block.EndUpdate();

                // The check runs after EndUpdate, against the dynamic ports the block had before the
                // rebuild; a connection is recorded if it used one of those port identifiers.
                foreach (IDesignTimeConnection connection in deletedConnections)
                {
                    foreach (IDesignTimePort port in dynamicPorts)
                    {
                        if (port.Identifier == connection.InPort.Identifier || port.Identifier == connection.OutPort.Identifier)
                        {
                            _connectionsDeleted.Add(PersistentModelWriter.SavePersistentConnection(connection));
                        }
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            IDesignTimeBlock block = _model.FindBlockByBlockId(_blockIdentifier);
            if (block != null)
            {
                // Properties are set back before reconnecting, so the port lookups below run
                // against the restored configuration.
                if (block.Type == NetworkSenderBlock.Type)
                {
                    block.SetPropertyValue(NetworkSenderBlock.ConfiguredGroups, _previousSenderGroupsMark);
                    block.SetPropertyValue(NetworkSenderBlock.ConfiguredPorts, _previousSenderPortsMark);
                }
                else if (block.Type == NetworkReceiverBlock.Type)
                {
                    block.SetPropertyValue(NetworkReceiverBlock.ConfiguredGroups, _previousSenderGroupsMark);
                    block.SetPropertyValue(NetworkReceiverBlock.ConfiguredPorts, _previousSenderPortsMark);
                }


                // For each saved connection, the end on this block is looked up here and the other
                // end in its own block; a connection is recreated only when both ports are found,
                // and otherwise it is skipped without error.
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
        }
    }
}
