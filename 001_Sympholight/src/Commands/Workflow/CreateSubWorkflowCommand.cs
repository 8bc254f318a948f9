/*
 * Pastes copied workflow content (templates, plain blocks and the connections between them) into a
 * design-time model as an undoable command. On the first run, ExecuteCore builds design-time
 * objects from the clipboard data and records the persistent copies it used. On video workflow
 * tabs those copies get fresh ids and a position offset; on other tabs plain blocks keep their
 * copied ids. Later runs replay the records, and UnExecuteCore removes the recorded blocks by id.
 * Every model access goes through TargetModel, and connections are made after the blocks, since
 * CreateConnection needs both end blocks already in the model.
 */
using A;
using Newtonsoft.Json;
using Sympholight.Commands;
using Sympholight.Common.Utils;
using Sympholight.Workflow.NetworkUI;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using SympholightCore;
using Torverex.DistributedData;
using SympholightCore.Workflow.Blocks.Misc.Model;
using System.Xml.Serialization;
using SympholightCore.Workflow.Persistence;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands.Workflow
{
    internal sealed class CreateSubWorkflowCommand : AbstractCommand
    {
        private readonly IDesignTimeWorkflowModel _generalModel;

		/// <summary>
		/// Id of the registered sub model to paste into; when the parent has no model registered
		/// under it, the parent itself is the target (see TargetModel).
		/// </summary>
		private readonly Guid _subModelId;

        private readonly WorkflowSelectionManager _selectionManager;
        private readonly WorkflowClipboardData _persistentWorkflowModel;
        private readonly TabView _tabViewType;
        /// <summary>
        /// These three lists are filled only by the first ExecuteCore and hold the persistent forms
        /// actually loaded, with any new ids, so redo rebuilds and undo removes the same blocks.
        /// </summary>
        private readonly List<PersistentWorkflowBlock> _lstPersistentWorkflowBlock;
        private readonly List<IPersistentWorkflowTemplate> _persistentTemplates;
        private readonly List<PersistentWorkflowConnection> _lstPersistentWorkflowConnection;
        /// <summary>
        /// Paste offset added to positions on video workflow tabs only; the other branch leaves
        /// positions as copied.
        /// </summary>
        private readonly double _workflowPositionX;
        private readonly double _workflowPositionY;
        /// <summary>
        /// Tab id given to cloned templates and to re-created blocks on video workflow tabs.
        /// </summary>
        private readonly Guid _tabView;
        /// <summary>
        /// False until the first ExecuteCore finishes; afterwards ExecuteCore replays the recorded
        /// lists instead of reading the clipboard data again.
        /// </summary>
        private bool _executed;
        public CreateSubWorkflowCommand(
            IDesignTimeWorkflowModel generalModel,
            Guid subModelId,
            WorkflowSelectionManager selectionManager,
            WorkflowClipboardData persistentWorkflowModel,
            TabView tabViewType,
            double workflowPositionX,
            double workflowPositionY,
            Guid tabView,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _generalModel = generalModel;
			_subModelId = subModelId;
            _selectionManager = selectionManager;
            _workflowPositionX = workflowPositionX;
            _workflowPositionY = workflowPositionY;
            _tabView = tabView;
            _tabViewType = tabViewType;
            // The clipboard data is wrapped in a new WorkflowClipboardData object here, and all
            // later runs read from that object.
            _persistentWorkflowModel = new WorkflowClipboardData(persistentWorkflowModel);
            _lstPersistentWorkflowBlock = new List<PersistentWorkflowBlock>();
            _persistentTemplates = new List<IPersistentWorkflowTemplate>();
            _lstPersistentWorkflowConnection = new List<PersistentWorkflowConnection>();
        }

        /// <summary>
        /// Resolved on every access rather than cached: the registered sub model if the parent
        /// finds one for _subModelId, otherwise the parent model.
        /// </summary>
        private IDesignTimeWorkflowModel TargetModel
        {
            get
            {
                return _generalModel.FindRegisteredModel(_subModelId) ?? _generalModel;
            }
        }

        protected override void ExecuteCore()
        {
            // Collects every block created in this run, in both branches and on redo, for the
            // selection update at the end.
            List<IDesignTimeBlock> blocks = new List<IDesignTimeBlock>();
            if (!_executed)
            {
                if (_tabViewType == TabView.VideoWorkflow)
                {
                    // blockIds holds the ids of blocks created by this paste; blockMap maps each
                    // copied id to the id of its clone, for templates' inner blocks and for plain
                    // blocks.
                    var blockIds = new HashSet<Guid>();
                    var blockMap = new Dictionary<Guid, Guid>();
                    // Built before any connection is made, so all clipboard connections sharing
                    // one signal flag id end up sharing one newly created flag.
                    var signalFlagIdMap = GetSignalFlags(_persistentWorkflowModel);
                    foreach (IPersistentWorkflowTemplate pt in _persistentWorkflowModel.Templates)
                    {
                        // Each template is cloned with a new template block id, the same template
                        // id and the current tab.
                        var cloneIPT = RenameMapUtilities.GetNewInstance(pt, Guid.NewGuid(), pt.TemplateId, _tabView);
                        //update positon
                        for (var j = 0; j < cloneIPT.Blocks.Count; j++)
                        {
                            // Source and clone blocks are paired by index, so the clone must list
                            // its blocks in the source's order; Dictionary.Add throws if a source
                            // id repeats.
                            var pBlockSource = pt.Blocks[j];
                            var pBlock = cloneIPT.Blocks[j];
                            blockMap.Add(pBlockSource.Id, pBlock.Id);
                            // Only the template's identifier block is moved by the paste offset;
                            // e.g. PosX 40 with _workflowPositionX 300 becomes 340.
                            if (pBlock.Type == TemplateBlock.Type.Identifier)
                            {
                                pBlock.PosX += _workflowPositionX;
                                pBlock.PosY += _workflowPositionY;
                            }
                        }
                        // Templates load into TargetModel here, as in the other branch.
                        IDesignTimeBlock block = PersistentModelReader.LoadPersistentTemplate(TargetModel, cloneIPT);
                        // The clone, not the clipboard template, is recorded, so redo and undo use
                        // the new ids.
                        _persistentTemplates.Add(cloneIPT);
                        blocks.Add(block);
                        blockIds.Add(block.Id);
                    }

                    foreach (PersistentWorkflowBlock pBlock in _persistentWorkflowModel.Blocks)
                    {
                        // This overload makes a copy with a new id, offset position and the given
                        // tab. It returns null when the model has no block type for the copy; that
                        // block is then skipped, and so is any connection to it.
                        var b = CreateBlock(pBlock, _tabView, out var c);
                        if (b != null)
                        {
                            blocks.Add(b);
                            blockIds.Add(b.Id);
                            _lstPersistentWorkflowBlock.Add(c);
                            blockMap.Add(pBlock.Id, b.Id);
                        }
                    }

                    //convert blockIdentifier
                    foreach (var connection in _persistentWorkflowModel.Connections)
                    {
                        var conn = new PersistentWorkflowConnection(connection);
                        // Port identifiers are rewritten by RenameMapUtilities with the same id
                        // map used for the blocks.
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref conn.InPortIdentifier, blockMap);
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref conn.OutPortIdentifier, blockMap);
                        // An end whose block id is not in the map keeps its copied id.
                        if (blockMap.TryGetValue(conn.InBlockId, out var id))
                        {
                            conn.InBlockId = id;
                        }

                        if (blockMap.TryGetValue(conn.OutBlockId, out id))
                        {
                            conn.OutBlockId = blockMap[conn.OutBlockId];
                        }

                        // A connection is made only when both ends are blocks created by this
                        // paste; e.g. one whose out block was not copied keeps an id absent from
                        // blockIds and is dropped.
                        if (
                            blockIds.Contains(conn.InBlockId) &&
                            blockIds.Contains(conn.OutBlockId)
                        )
                        {
                            CreateConnection(conn, signalFlagIdMap);
                            _lstPersistentWorkflowConnection.Add(conn);
                        }
                    }
                }
                else
                {
                    HashSet<Guid> blockIdList = new HashSet<Guid>();
                    Dictionary<Guid, Guid> blockIdMap = new Dictionary<Guid, Guid>();
                    Dictionary<Guid, ISignalFlag> signalFlagIdMap;

                    for (var i = 0; i < _persistentWorkflowModel.Templates.Count; i++)
                    {
                        var pWft = _persistentWorkflowModel.Templates[i];
                        // Unlike the video branch, the clone keeps the copied template block id.
                        var clonedPWft = RenameMapUtilities.GetNewInstance(pWft, pWft.TemplateBlockId, pWft.TemplateId, _tabView);
                        var templateBlock = PersistentModelReader.LoadPersistentTemplate(TargetModel, clonedPWft);
                        _persistentTemplates.Add(clonedPWft);
                        blockIdList.Add(templateBlock.Id);
                        blocks.Add(templateBlock);

                        // Index pairing maps each copied inner block id to its clone's id; plain
                        // blocks get no entry because they keep their ids.
                        for (var j = 0; j < clonedPWft.Blocks.Count; j++)
                        {
                            var pWfo = pWft.Blocks[j];
                            var pWfoClone = clonedPWft.Blocks[j];
                            blockIdMap.Add(pWfo.Id, pWfoClone.Id);
                        }
                    }

                    for (var i = 0; i < _persistentWorkflowModel.Blocks.Count; i++)
                    {
                        var pWfo = _persistentWorkflowModel.Blocks[i];
                        // Plain blocks are put on the target model's current tab and loaded with
                        // their copied ids and positions, with isRegistered left false.
                        pWfo.TabView = TargetModel.CurrentTab.TabIdentifier;
                        var designTimeBlock = CreateBlock(pWfo);

                        if (designTimeBlock != null)
                        {
                            blocks.Add(designTimeBlock);
                            blockIdList.Add(designTimeBlock.Id);
                            _lstPersistentWorkflowBlock.Add(pWfo);
                        }
                    }

                    signalFlagIdMap = GetSignalFlags(_persistentWorkflowModel);

                    for (var i = 0; i < _persistentWorkflowModel.Connections.Count; i++)
                    {
                        var conn = _persistentWorkflowModel.Connections[i];
                        // Only port identifiers are renamed; block ids stay as copied and must be
                        // in blockIdList for the connection to be made.
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref conn.InPortIdentifier, blockIdMap);
                        RenameMapUtilities.ChangeConnectionPortIdsFromRenameMap(ref conn.OutPortIdentifier, blockIdMap);

                        if (
                            blockIdList.Contains(conn.InBlockId) &&
                            blockIdList.Contains(conn.OutBlockId)
                        )
                        {
                            CreateConnection(conn, signalFlagIdMap);
                            _lstPersistentWorkflowConnection.Add(conn);
                        }
                    }
                }
                _executed = true;
            }
            else
            {
                // Redo loads blocks first, then templates, then connections, so CreateConnection
                // finds both end blocks; the recorded copies already carry the ids from the first
                // run.
                foreach (var pBlock in _lstPersistentWorkflowBlock)
                {
                    blocks.Add(CreateBlock(pBlock));
                }

                foreach (IPersistentWorkflowTemplate pt in _persistentTemplates)
                {
                    blocks.Add(PersistentModelReader.LoadPersistentTemplate(TargetModel, pt));
                }

                foreach (PersistentWorkflowConnection pConn in _lstPersistentWorkflowConnection)
                {
                    // No flag map is passed, so each connection with a signal flag id gets a flag
                    // created for it on this run.
                    CreateConnection(pConn, null);
                }
            }

            // The selection becomes exactly the blocks created in this run.
            _selectionManager.UpdateSelection(blocks);
        }

        protected override void UnExecuteCore()
        {
            // Plain blocks still present are removed, then every inner block of each recorded
            // template, looked up by the ids stored at creation.
            foreach (PersistentWorkflowBlock pBlock in _lstPersistentWorkflowBlock)
            {
                var b = TargetModel.FindBlockByBlockId(pBlock.Id);
                if (b != null)
                {
                    TargetModel.RemoveDesignTimeBlock(b);
                }
            }

            foreach (IPersistentWorkflowTemplate pt in _persistentTemplates)
            {
                foreach (var block in pt.Blocks)
                {
                    TargetModel.RemoveDesignTimeBlock(TargetModel.FindBlockByBlockId(block.Id));
                }
            }
        }


        /// <summary>
        /// Maps each distinct SignalFlagId of a non-null connection with SignalFlagIdSpecified to
        /// null; CreateConnection later fills in the flag made for it.
        /// </summary>
        private static Dictionary<Guid, ISignalFlag> GetSignalFlags(WorkflowClipboardData persistentWorkflowModel)
        {
            var signalFlagIdMap = new Dictionary<Guid, ISignalFlag>();
            for (var i = 0; i < persistentWorkflowModel.Connections.Count; i++)
            {
                var connection = persistentWorkflowModel.Connections[i];
                if (connection != null)
                {
                    if (connection.SignalFlagIdSpecified && !signalFlagIdMap.ContainsKey(connection.SignalFlagId))
                    {
                        signalFlagIdMap.Add(connection.SignalFlagId, null);
                    }
                }

            }

            return signalFlagIdMap;
        }

        private void CreateConnection(PersistentWorkflowConnection pConn,
            Dictionary<Guid, ISignalFlag> signalFlagIdMap = null
        )
        {
            // Both blocks are looked up in TargetModel; if either is missing, nothing is
            // connected.
            IDesignTimeBlock inBlock = TargetModel.FindBlockByBlockId(pConn.InBlockId);
            IDesignTimeBlock outBlock = TargetModel.FindBlockByBlockId(pConn.OutBlockId);
            if (inBlock != null && outBlock != null)
            {
                IDesignTimePort iPort = inBlock.FindPortByIdentifier(pConn.InPortIdentifier);
                IDesignTimePort oPort = outBlock.FindPortByIdentifier(pConn.OutPortIdentifier);
                CreateConnection(pConn.SignalFlagId, iPort, oPort, signalFlagIdMap);
            }
        }

        /// <summary>
        /// Loads a persistent block into TargetModel. With isRegistered, the block keeps its
        /// TargetDisplayName only when it has no TargetId, and its TargetId is then cleared; e.g.
        /// TargetId "T" with name "Lamp" ends with both empty. With isRegistered false, the name is
        /// restored unchanged.
        /// </summary>
        private IDesignTimeBlock CreateBlock(PersistentWorkflowBlock pBlock, bool isRegistered = false)
        {
            var b = PersistentModelReader.LoadPersistentBlock(
                TargetModel,
                pBlock,
                isRegistered
            );
            if (b != null)
            {
                if (b.TargetDisplayName != null)
                {
                    var n = b.TargetDisplayName;
                    b.TargetDisplayName = string.Empty;
                    if (!isRegistered || string.IsNullOrEmpty(b.TargetId))
                    {
                        b.TargetDisplayName = n;
                    }
                }

                if (isRegistered)
                {
                    b.TargetId = string.Empty;
                }
            }

            return b;
        }

        /// <summary>
        /// Builds the pasted copy in b with a new id, the given tab and the position shifted by the
        /// paste offset. b is set even when null is returned, so callers record it only for a
        /// non-null result.
        /// </summary>
        private IDesignTimeBlock CreateBlock(PersistentWorkflowBlock pBlock, Guid tabId, out PersistentWorkflowBlock b)
        {
            b = new PersistentWorkflowBlock(pBlock)
            {
                Id = Guid.NewGuid(),
                TabView = tabId
            };
            b.PosX += _workflowPositionX;
            b.PosY += _workflowPositionY;
            IBlockType templateType = null;
            // The first block type whose Identifier equals the copied Type is used.
            foreach (IBlockType bt in TargetModel.BlockTypes)
            {
                if (bt.Identifier.Equals(pBlock.Type))
                {
                    templateType = bt;
                    break;
                }
            }

            if (templateType == null)
            {
                return null;
            }

            // If the model refuses a block of this type for the copied target, the copy loses its
            // target but is still created.
            if (!TargetModel.CanCreateBlockForTarget(templateType, b.TargetId, false))
            {
                b.TargetId = string.Empty;
            }

            // Types that do not allow several instances per target are loaded with isRegistered
            // true, which clears the target as described above.
            return CreateBlock(b, !templateType.AllowsMultipleInstancesPerTarget);
        }

        private static void CreateConnection(
            Guid signalFlagId,
            IDesignTimePort iPort,
            IDesignTimePort oPort,
            Dictionary<Guid, ISignalFlag> signalFlagIdMap
        )
        {
            // An empty flag id means a direct port-to-port connection.
            if (signalFlagId == Guid.Empty)
            {
                iPort.Connect(oPort);
            }
            else
            {
                // With a map, the first connection using a flag id creates the flag on the output
                // port and stores it; later ones with that id reuse it. E.g. two copied
                // connections sharing flag F produce one new flag carrying both input ports.
                ISignalFlag signalFlag = null;
                if (signalFlagIdMap != null)
                {
                    signalFlagIdMap.TryGetValue(signalFlagId, out signalFlag);
                }

                if (signalFlag == null)
                {
                    signalFlag = oPort.CreateSignalFlag(GetReFlagName(oPort));
                    if (signalFlagIdMap != null)
                    {
                        signalFlagIdMap[signalFlagId] = signalFlag;
                    }
                }

                // The input port is attached by flag id.
                iPort.AddSignalFlag(signalFlag.Id);
                for (int j = 0; j < signalFlag.Connections.Count; j++)
                {
                    IDesignTimeConnection c = signalFlag.Connections[j];
                    if (c.InPort == iPort && c.OutPort == oPort)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds "block name -&gt; port name" and, while that name is taken, appends a counter
        /// from 0 to the base; e.g. if "Dim -&gt; Out" and "Dim -&gt; Out0" exist, the result is
        /// "Dim -&gt; Out1".
        /// </summary>
        private static string GetReFlagName(IDesignTimePort iPort)
        {
            string def = iPort.Owner.DisplayName + " -> " + iPort.DisplayName;

            var s = def;
            int i = 0;

            while (IsExistName(s, iPort))
            {
                s = def + i++;
            }

            return s;
        }

        /// <summary>
        /// Exact, case-sensitive match against every flag in iPort.Owner.Owner.SignalFlags.
        /// </summary>
        private static bool IsExistName(string name, IDesignTimePort iPort)
        {
            var result = false;
            for (int i = 0; i < iPort.Owner.Owner.SignalFlags.Count; i++)
            {
                if (iPort.Owner.Owner.SignalFlags[i].Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
