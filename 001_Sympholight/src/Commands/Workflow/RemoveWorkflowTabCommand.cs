/*
 * Removes a workflow tab together with its blocks as an undoable command. The first ExecuteCore
 * locates the tab and remembers its position. It saves the tab, its blocks, its template blocks,
 * the connections touching them and the signal flags of their output ports, then removes the tab;
 * later executions only remove it again. UnExecuteCore puts a tab with the saved name and id back
 * at the saved position, loads the flags, then the blocks and templates, reconnecting each loaded
 * block from the saved connections.
 */
using Sympholight.Common.Utils;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using SympholightCore;
using Torverex.DistributedData;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
    /// <summary>
    /// ワークフローをタブごと削除するコマンド
    /// </summary>
    public sealed class RemoveWorkflowTabCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _glm;
        private readonly Guid _tabId;
        private readonly PersistentWorkflowModel _persistentWorkflowModel;
        private readonly List<PersistentWorkflowTemplate> _Templates;
        /// <summary>
        /// Null until the tab is found on the first execution; ExecuteCore uses it to tell the
        /// first run from a redo.
        /// </summary>
        private PersistentWorkflowTab _persistentTab;
        /// <summary>
        /// Position in TabList, so undo reinserts the tab where it was.
        /// </summary>
        private int _index;
        /// <summary>
	    /// ワークフローをタブごと削除するコマンド
	    /// </summary>
        /// <param name="model">対象のデザイン時モデル</param>
        /// <param name="focus">フォーカス先</param>
        public RemoveWorkflowTabCommand(IDesignTimeWorkflowModel model, Guid tabId, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._glm = model;
            this._tabId = tabId;
            this._Templates = new List<PersistentWorkflowTemplate>();
            // Holds the saved plain blocks, connections and flags; templates are kept in
            // _Templates.
            this._persistentWorkflowModel = new PersistentWorkflowModel()
            {
                Blocks = new List<PersistentWorkflowBlock>(),
                Connections = new List<PersistentWorkflowConnection>(),
                SignalFlags = new List<PersistentWorkflowSignalFlag>()
            };
        }

        protected override void ExecuteCore()
        {
            using (new MouseWaitCursor())
            {
                if (this._persistentTab == null)
                {
                    //remove tab
                    IWorkflowTabModel tab = null;
                    // If no tab has this id, nothing is saved or removed and _persistentTab stays
                    // null, so the next execution searches again.
                    for (int i = 0; i < _glm.TabList.Count; i++)
                    {
                        if (_glm.TabList[i].TabIdentifier == _tabId)
                        {
                            _index = i;
                            tab = _glm.TabList[i];
                            break;
                        }
                    }
                    if (tab != null)
                    {
                        _persistentTab = PersistentModelWriter.SavePersistentTab(tab);
                        // Saving must come before RemoveTab, because it reads the tab's blocks
                        // from _glm.Blocks.
                        getBlockConnectionSF(_persistentTab.Id);
                        _glm.RemoveTab(_persistentTab.Id);
                    }
                }
                else
                {
                    _glm.RemoveTab(_persistentTab.Id);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            using (new MouseWaitCursor())
            {
                // A new tab object is built from the saved name and id rather than reusing the
                // removed one.
                IWorkflowTabModel tabModel = new WorkflowTabModel(_persistentTab.Name, _persistentTab.Id);
                _glm.InsertTabAt(_index, tabModel);
                // Flags are loaded first, with empty port lists, so the connections made below can
                // find them by id.
                foreach (var f in _persistentWorkflowModel.SignalFlags)
                {
                    PersistentModelReader.LoadPersistentSignalFlag(_glm, f, new List<IDesignTimePort>());
                }
                var blocks = new List<IDesignTimeBlock>();
                foreach (var p in _persistentWorkflowModel.Blocks)
                {
                    // Each block is reconnected as soon as it is loaded, and a connection is made
                    // only when its other block already exists. E.g. for A -> B loaded in order A,
                    // B, the link is skipped for A and made when B loads.
                    var b = PersistentModelReader.LoadPersistentBlock(_glm, p, true);
                    connectRegisterdModel(b, _glm);
                }
                foreach (var p in _Templates)
                {
                    var b = PersistentModelReader.LoadPersistentTemplate(_glm, p);
                    connectRegisterdModel(b, _glm);
                }
            }
        }

        /// <summary>
        /// Collects everything whose ShowTab equals id. All blocks add their connections to one
        /// HashSet, so a link between two blocks on the tab is saved once.
        /// </summary>
        private void getBlockConnectionSF(Guid id)
        {
            var tmpConnections = new HashSet<IDesignTimeConnection>();
            foreach (var b in _glm.Blocks)
            {
                if (b.ShowTab == id)
                {
                    if (b.Type == TemplateBlock.Type)
                    {
                        // Template blocks are saved as templates. The SavePersistentBlock call
                        // still runs for them so their connections reach tmpConnections, but its
                        // returned block is not stored.
                        var template = PersistentModelWriter.SavePersistentTemplate(_glm, b.Id);
                        _Templates.Add(template);
                        PersistentModelWriter.SavePersistentBlock(b, tmpConnections);
                    }
                    else
                    {
                        _persistentWorkflowModel.Blocks.Add(PersistentModelWriter.SavePersistentBlock(b, tmpConnections));
                    }
                    for (var i = 0; i < b.Ports.Count; i++)
                    {
                        var port = b.Ports[i];
                        // Only output ports are checked; every flag they own is saved, since
                        // removing the tab removes them all.
                        for (var j = 0; port.Direction == PortDirection.Out && j < port.SignalFlags.Count; j++)
                        {
                            var sf = _glm.GetSignalFlag(port.SignalFlags[j]);
                            _persistentWorkflowModel.SignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(sf));
                        }
                    }
                }
            }
            // Connections are converted once, after all blocks have added theirs.
            foreach (var connection in tmpConnections)
            {
                _persistentWorkflowModel.Connections.Add(PersistentModelWriter.SavePersistentConnection(connection));
            }
        }

        /// <summary>
        /// Scans every saved connection touching b; fromPort is always the connection's in-side
        /// port and toPort its out-side port, whichever of the two belongs to b.
        /// </summary>
        private void connectRegisterdModel(IDesignTimeBlock b, IDesignTimeWorkflowModel pSrcModel)
        {
            for (var i = 0; i < this._persistentWorkflowModel.Connections.Count; i++)
            {
                var c = this._persistentWorkflowModel.Connections[i];
                IDesignTimePort fromPort = null;
                IDesignTimePort toPort = null;

                if (c.InBlockId == b.Id)
                {
                    fromPort = b.FindPortByIdentifier(c.InPortIdentifier);
                    var fromBlock = pSrcModel.FindBlockByBlockId(c.OutBlockId);
                    if (fromBlock != null)
                    {
                        toPort = fromBlock.FindPortByIdentifier(c.OutPortIdentifier);
                    }
                }
                else if (c.OutBlockId == b.Id)
                {
                    toPort = b.FindPortByIdentifier(c.OutPortIdentifier);
                    var toBlock = pSrcModel.FindBlockByBlockId(c.InBlockId);
                    if (toBlock != null)
                    {
                        fromPort = toBlock.FindPortByIdentifier(c.InPortIdentifier);
                    }
                }

                // Skipped when either port cannot be found, e.g. when the other block is not
                // loaded yet.
                if (fromPort != null && toPort != null)
                {
                    this.CreateConnection(c.SignalFlagId, fromPort, toPort);
                }
            }
        }

        /// <summary>
        /// An empty flag id gives a direct connection. Otherwise the flag is taken from the model
        /// or, if missing, loaded from the saved flags with oPort added, and iPort is then attached
        /// to it.
        /// </summary>
        private void CreateConnection(Guid signalFlagId, IDesignTimePort iPort, IDesignTimePort oPort)
        {
            if (signalFlagId == Guid.Empty)
            {
                iPort.Connect(oPort);
            }
            else
            {
                ISignalFlag signalFlag = _glm.GetSignalFlag(signalFlagId);
                if (signalFlag == null)
                {
                    var p = this._persistentWorkflowModel.SignalFlags.Find(x => x.Id == signalFlagId);
                    signalFlag = PersistentModelReader.LoadPersistentSignalFlag(_glm, p, new List<IDesignTimePort>());
                    signalFlag.AddPort(oPort);
                }

                iPort.AddSignalFlag(signalFlag.Id);
                for (var j = 0; j < signalFlag.Connections.Count; j++)
                {
                    var c = signalFlag.Connections[j];
                    if (c.InPort == iPort && c.OutPort == oPort)
                    {
                        break;
                    }
                }
            }
        }
    }
}
