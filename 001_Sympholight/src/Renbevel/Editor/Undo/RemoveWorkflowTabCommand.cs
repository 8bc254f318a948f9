/*
 * Removes a workflow tab together with the blocks shown on it, and rebuilds all of them on undo.
 * The first execution finds the tab by ID, then saves the tab and its position. Through
 * SaveUntabbedModelElements it also saves each block on the tab, the signal flags of its input
 * ports and the connections gathered while saving those blocks. Only then is the tab removed. Undo
 * inserts a rebuilt tab at the saved index, then reloads signal flags, blocks and connections in
 * that order; connections are resolved through the ports of the reloaded blocks. A redo finds the
 * name already filled in and only removes the tab again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renbevel.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using RenbevelCore.Workflow.Model;

namespace Renbevel.Editor.Undo
{
    /// <summary>
    /// Command that undoes adding a new tab. The guid identifiying the tab shall
    /// be the one returned by AddTab.
    /// </summary>
    public sealed class RemoveWorkflowTabCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel m_WorkflowModel;
        /// <summary>
        /// Holds only the ID until the first execution; an empty Name marks that nothing has been
        /// saved yet.
        /// </summary>
        private readonly PersistentWorkflowTab m_PersistentTab;
        private readonly List<PersistentWorkflowBlock> m_ContainedBlocks;
        private readonly List<PersistentWorkflowConnection> m_ContainedConnections;
        private readonly List<PersistentWorkflowSignalFlag> m_ReferencedSignalFlags;
        /// <summary>
        /// Position of the tab in TabList at the first execution, used by undo to reinsert it
        /// there.
        /// </summary>
        private int m_Index;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoveWorkflowTabCommand(DesignTimeWorkflowModel model, System.Guid tabId, CommandManager.FocusDelegate focus) : base(focus) {
            m_WorkflowModel = model;
            m_PersistentTab = new PersistentWorkflowTab {
                Name = string.Empty,
                Id = tabId
            };
            m_ContainedBlocks = new List<PersistentWorkflowBlock>();
            m_ContainedConnections = new List<PersistentWorkflowConnection>();
            m_ReferencedSignalFlags = new List<PersistentWorkflowSignalFlag>();
        }
        
        /// <summary>
        /// Removes a tab.
        /// </summary>
        protected override void ExecuteCore() {
            // An empty name means the first run: the tab is searched for and saved. If no tab has
            // the ID, nothing is saved or removed.
            if (string.IsNullOrEmpty(m_PersistentTab.Name)) {
                WorkflowTabModel tab = null;
                for (var i = 0; i < m_WorkflowModel.TabList.Count; i++) {
                    if (m_WorkflowModel.TabList[i].TabIdentifier == m_PersistentTab.Id) {
                        m_Index = i;
                        tab = m_WorkflowModel.TabList[i];
                        break;
                    }
                }
                if (tab != null) {
                    tab.SavePersistentTab(m_PersistentTab);
                    // A failed save throws before RemoveTab, so the tab stays in the model.
                    if (!SaveUntabbedModelElements()) {
                        throw new InvalidDataException();
                    }
                    m_WorkflowModel.RemoveTab(m_PersistentTab.Id);
                }
            }
            else {
                // On redo the data saved by the first run is kept as it is, and only the tab is
                // removed again.
                m_WorkflowModel.RemoveTab(m_PersistentTab.Id);
            }
        }

        /// <summary>
        /// Restores a tab.
        /// </summary>
        protected override void UnExecuteCore() {
            // The tab is inserted before the blocks are loaded. If loading fails, the reloaded
            // blocks are removed again, but the tab stays inserted when the exception is thrown.
            var wfTab = new WorkflowTabModel(m_PersistentTab.Name);
            wfTab.LoadPersistentTab(m_PersistentTab);
            m_WorkflowModel.InsertTabAt(m_Index, wfTab);
            if (!LoadUntabbedModelElements()) {
                throw new InvalidDataException();
            }
        }


        /// <summary>
        /// Saves all model elements without a tab.
        /// </summary>
        private bool SaveUntabbedModelElements() {
            // Filled by SavePersistentBlock with connections of the saved blocks; as a set, it
            // holds a connection added from more than one block only once.
            var doneConnections = new HashSet<DesignTimeConnection>();

            // store infos about untabbed blocks
            foreach (var block in m_WorkflowModel.Blocks) {
                // Only blocks shown on the removed tab are saved; blocks on other tabs are
                // skipped.
                if (block.ShowTab != m_PersistentTab.Id) {
                    continue;
                }
                var pb = new PersistentWorkflowBlock {
                    InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                    Ports = new List<PersistentWorkflowPort>(),
                    Properties = new List<PersistentWorkflowProperty>(),
                };
                // A failed block save clears the block list and reports false to ExecuteCore,
                // which then throws.
                if (!block.SavePersistentBlock(pb, doneConnections)) {
                    m_ContainedBlocks.Clear();
                    return false;
                }
                m_ContainedBlocks.Add(pb);

                // store signalflags without input connections (flags with input connections
                // are contained in the blocks they depend on resp. ones to be removed)
                for (var i = 0; i < block.Ports.Count; i++) {
                    var port = block.Ports[i];
                    // Only input ports with at least one signal flag count, and only the first
                    // flag ID on such a port is saved.
                    if (port.Direction != PortDirection.Input || port.SignalFlags.Count <= 0) {
                        continue;
                    }
                    var flag = m_WorkflowModel.GetSignalFlag(port.SignalFlags[0]);
                    var pf = new PersistentWorkflowSignalFlag();
                    flag.SavePersistentSignalFlag(pf);
                    m_ReferencedSignalFlags.Add(pf);
                }
            }
            // store infos about internal connections
            foreach (var connection in doneConnections) {
                var pc = new PersistentWorkflowConnection();
                if (!connection.SavePersistentConnection(pc)) {
                    m_ContainedBlocks.Clear();
                    m_ContainedConnections.Clear();
                    return false;
                }
                m_ContainedConnections.Add(pc);
            }
            return true;
        }

        /// <summary>
        /// Restores model elements without any tab.
        /// </summary>
        private bool LoadUntabbedModelElements() {
            // Signal flags come back before any block, each loaded with an empty port list.
            for (var i = 0; i < m_ReferencedSignalFlags.Count; i++) {
                m_WorkflowModel.LoadPersistentSignalFlag(m_ReferencedSignalFlags[i], new List<DesignTimePort>());
            }

            var blocks = new List<DesignTimeBlock>();
            // Maps block ID plus port identifier to the live port of each reloaded block. The
            // comparer is required because UniqueBlockPortId is a class and would otherwise
            // compare by reference.
            var blockPortMapping = new Dictionary<UniqueBlockPortId, DesignTimePort>(new UniqueBlockPortIdComparer());
            
            // If any block fails to load, every block already added in this call is removed again
            // before returning false.
            if (!LoadBlocks(m_ContainedBlocks, blocks, blockPortMapping)) {
                // undo added blocks
                for (var i = 0; i < blocks.Count; i++) {
                    m_WorkflowModel.RemoveDesignTimeBlock(blocks[i]);
                }
                return false;
            }
            if (!LoadConnections(m_ContainedConnections, blockPortMapping)) {
                // undo added blocks
                for (var i = 0; i < blocks.Count; i++) {
                    m_WorkflowModel.RemoveDesignTimeBlock(blocks[i]);
                }
                return false;
            }
            return true;
        }

        private bool LoadBlocks(List<PersistentWorkflowBlock> fromBlocks, ICollection<DesignTimeBlock> toBlocks, IDictionary<UniqueBlockPortId, DesignTimePort> toBlockPortMapping) {
            for (var i = 0; i < fromBlocks.Count; i++) {
                var b = m_WorkflowModel.LoadPersistentBlock(fromBlocks[i]);  // returns null if a block with the same ID exists
                // A clash stops loading at that block; earlier blocks are already in toBlocks, so
                // the caller can remove them.
                if (b == null) {
                    return false;
                }
                toBlocks.Add(b);

                for (var j = 0; j < b.Ports.Count; j++) {
                    var port = b.Ports[j];
                    var key = new UniqueBlockPortId {
                        BlockId = b.Id,
                        Port = port.Identifier
                    };
                    // Indexer assignment, not Add, so a repeated key overwrites the entry instead
                    // of throwing.
                    toBlockPortMapping[key] = port;
                }
                for (var j = 0; j < b.InterchangeableInputs.Count; j++) {
                    var input = b.InterchangeableInputs[j];
                    // Interchangeable inputs whose current content is a port are mapped too, so
                    // connections to them can be resolved.
                    if (input.CurrentContentType == InterchangeableInputContentType.Port) {
                        var port = (DesignTimePort)input.CurrentContent;
                        var key = new UniqueBlockPortId {
                            BlockId = b.Id,
                            Port = port.Identifier
                        };
                        toBlockPortMapping[key] = port;
                    }
                }
            }
            return true;
        }

        private bool LoadConnections(List<PersistentWorkflowConnection> fromConnections, IReadOnlyDictionary<UniqueBlockPortId, DesignTimePort> fromBlockPortMapping) {
            for (var i = 0; i < fromConnections.Count; i++) {
                var connection = fromConnections[i];
                // One key object serves both lookups: it is filled with the in side here and
                // reassigned to the out side below, since the dictionary only reads it.
                var key = new UniqueBlockPortId {
                    BlockId = connection.InBlockId,
                    Port = connection.InPortIdentifier
                };
                DesignTimePort port1;
                if (!fromBlockPortMapping.TryGetValue(key, out port1)) {
                    // it can happen that the block or port were exchanged by another cmd between execute and uncmd
                    var block = this.m_WorkflowModel.FindBlockByBlockId(key.BlockId);
                    if (block != null) {
                        port1 = block.FindPortByIdentifier(key.Port);
                    }
                    // If neither the map nor the live model yields the port, restoring stops with
                    // false and the caller removes the reloaded blocks.
                    if (port1 == null) {
                        return false;
                    }
                }
                key.BlockId = connection.OutBlockId;
                key.Port = connection.OutPortIdentifier;
                DesignTimePort port2;
                if (!fromBlockPortMapping.TryGetValue(key, out port2)) {
                    // it can happen that the block or port were exchanged by another cmd between execute and uncmd
                    var block = this.m_WorkflowModel.FindBlockByBlockId(key.BlockId);
                    if (block != null) {
                        port2 = block.FindPortByIdentifier(key.Port);
                    }
                    if (port2 == null) {
                        return false;
                    }
                }
                object signalFlag;
                if (connection.SignalFlagIdSpecified) {
                    // flag does exist, because it's saved with the connection and no other instance
                    // of the flag may exist (ie. no circular connection can exist).
                    signalFlag = port1.AddSignalFlag(connection.SignalFlagId);
                }
                else {
                    // Otherwise the in port is connected to the out port; a null result from
                    // either branch fails the load.
                    signalFlag = port1.Connect(port2, connection.SignalFlagId);
                }
                if (signalFlag == null) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Used to hash blockports.
        /// </summary>
        private sealed class UniqueBlockPortId
        {
            public Guid BlockId;
            public string Port;
        }

        /// <summary>
        /// Helper class to perform comparison on unique block ports.
        /// </summary>
        private sealed class UniqueBlockPortIdComparer : IEqualityComparer<UniqueBlockPortId>
        {
            public bool Equals(UniqueBlockPortId x, UniqueBlockPortId y) {
                // Port identifiers are compared with string Equals, so the match is exact and
                // case-sensitive.
                return x.BlockId.Equals(y.BlockId) && x.Port.Equals(y.Port);
            }

            public int GetHashCode(UniqueBlockPortId obj) {
                // Combines both hashes with XOR; keys equal under Equals have equal BlockId and
                // Port, so they always hash alike.
                return obj.BlockId.GetHashCode() ^ obj.Port.GetHashCode();
            }
        }
    }
}
