/*
 * Undoable command that creates a workflow block and, on redo, rebuilds it with its connections.
 * The first execute creates the block from the type, position, tab, identifier and schedule values
 * passed to the constructor. Undo saves the block into _persistentNode, turns its connections into
 * PersistentWorkflowConnection records and removes the block from the model. A later execute finds
 * a filled snapshot, loads the block from it and reconnects each saved connection whose other
 * block still exists.
 */
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// The command for creating an <see cref="DesignTimeBlock"/>.
    /// </summary>
    public sealed class CreateDesignTimeBlockCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel _model;
        private readonly BlockType _blockType;
        private readonly double _positionX;
        private readonly double _positionY;
        private readonly Guid _tabViewId;
        private readonly String _identifier;
        private readonly WorkflowScheduleModes _scheduleMode;
        private readonly Guid _workflowInstanceId;

        /// <summary>
        /// Guid.Empty until the first execute when the constructor without an ID was used;
        /// afterwards it holds the ID of the created or loaded block, which undo uses to find the
        /// block.
        /// </summary>
        private Guid _blockId;
        /// <summary>
        /// Serves both as snapshot and as a switch: a null Type selects the create branch in
        /// ExecuteCore, and UnExecuteCore replaces it with a freshly saved block.
        /// </summary>
        private PersistentWorkflowBlock _persistentNode;
        /// <summary>
        /// Connections of the block as saved by the last undo; cleared and refilled on each undo.
        /// </summary>
        private readonly List<PersistentWorkflowConnection> _oldConnections;

        /// <summary>
        /// Initializes a new instance of the CreateDesignTimeBlockCommand class.
        /// </summary>
        /// <param name="model">The <see cref="DesignTimeWorkflowModel"/> in which to create the
        /// block.</param>
        /// <param name="type">The type of block to create..</param>
        /// <param name="posX">The initial X position of the block.</param>
        /// <param name="posY">The initial Y position of the block.</param>
        /// <param name="tabView">The ID of the tab view belonging to the block.</param>
        /// <param name="id">The initially used identifier.</param>
        /// <param name="scheduleMode">The initial schedule mode.</param>
        /// <param name="scheduleInstance">The ID of the schedule instance if the block is either associated with a
        /// schedule instance or depends on one.</param>
        /// <param name="focus">The focusdelegate for command manager.</param>
        public CreateDesignTimeBlockCommand(DesignTimeWorkflowModel model, BlockType type, double posX, double posY, Guid tabView,
            String id, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _model = model;
            _blockType = type;
            _positionY = posY;
            _positionX = posX;
            _tabViewId = tabView;
            _identifier = id;
            _scheduleMode = scheduleMode;
            _workflowInstanceId = scheduleInstance;
            _blockId = Guid.Empty;

            // Initalize the persistent node and its lists.
            _persistentNode = new PersistentWorkflowBlock();
            _persistentNode.Ports = new List<PersistentWorkflowPort>();
            _persistentNode.Properties = new List<PersistentWorkflowProperty>();
            _persistentNode.InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>();

            // Initalizes the old connection list.
            _oldConnections = new List<PersistentWorkflowConnection>();
        }

        /// <summary>
        /// Same as the other constructor but with a fixed block ID, so the block is created with
        /// that ID instead of a new one.
        /// </summary>
        public CreateDesignTimeBlockCommand(Guid blockId, DesignTimeWorkflowModel model, BlockType type, double posX, double posY, Guid tabView,
            String id, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _model = model;
            _blockType = type;
            _positionY = posY;
            _positionX = posX;
            _tabViewId = tabView;
            _identifier = id;
            _scheduleMode = scheduleMode;
            _workflowInstanceId = scheduleInstance;
            _blockId = blockId;

            // Initalize the persistent node and its lists.
            _persistentNode = new PersistentWorkflowBlock();
            _persistentNode.Ports = new List<PersistentWorkflowPort>();
            _persistentNode.Properties = new List<PersistentWorkflowProperty>();
            _persistentNode.InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>();

            // Initalizes the old connection list.
            _oldConnections = new List<PersistentWorkflowConnection>();
        }

        /// <summary>
        /// Gets the block id.
        /// </summary>
        public Guid BlockId
        {
            // Guid.Empty before the first execute unless an ID was passed to the constructor.
            get { return _blockId; }
        }

        protected override void ExecuteCore()
        {
            String id = _identifier;
            // The constructor's node has no Type, so the first execute creates the block; a node
            // filled by undo leads to the load branch when its Type is set.
            if (_persistentNode.Type == null)
            {
                DesignTimeBlock block;
                // With no ID supplied, a new Guid is made here and kept in _blockId below.
                if (_blockId.Equals(Guid.Empty))
                {
                    block = _model.CreateDesignTimeBlock(_blockType, _positionX, _positionY, _tabViewId,id, Guid.NewGuid(), _scheduleMode, _workflowInstanceId);
                }
                else
                {
                    block = _model.CreateDesignTimeBlock(_blockType, _positionX, _positionY, _tabViewId,id, _blockId, _scheduleMode, _workflowInstanceId);
                }
                _blockId = block.Id;
                // Clearing the name and setting it back leaves it unchanged but sends two
                // differing values through the setter, so any handling tied to a change of the
                // name runs for the new block.
                if (block.TargetDisplayName != null)
                {
                    string name = block.TargetDisplayName;
                    block.TargetDisplayName = String.Empty;
                    block.TargetDisplayName = name;
                }
            }
            else
            {
                DesignTimeBlock block = _model.LoadPersistentBlock(_persistentNode);
                _blockId = block.Id;

                if (block.TargetDisplayName != null)
                {
                    string name = block.TargetDisplayName;
                    block.TargetDisplayName = String.Empty;
                    block.TargetDisplayName = name;
                }

                // For each saved connection, whichever end belongs to this block is looked up on
                // the block itself and the other end on the block found by ID. The connection is
                // remade only when both ports are found, so links to blocks that no longer exist
                // are dropped.
                foreach (PersistentWorkflowConnection connection in _oldConnections)
                {
                    DesignTimePort destPort = null;
                    DesignTimePort srcPort = null;
                    if (connection.InBlockId == _blockId)
                    {
                        destPort = block.FindPortByIdentifier(connection.InPortIdentifier);
                        DesignTimeBlock connectedBlock = _model.FindBlockByBlockId(connection.OutBlockId);
                        if (connectedBlock != null)
                        {
                            srcPort = connectedBlock.FindPortByIdentifier(connection.OutPortIdentifier);
                        }
                    }
                    else if (connection.OutBlockId == _blockId)
                    {
                        srcPort = block.FindPortByIdentifier(connection.OutPortIdentifier);

                        DesignTimeBlock connectedBlock = _model.FindBlockByBlockId(connection.InBlockId);
                        if (connectedBlock != null)
                        {
                            destPort = connectedBlock.FindPortByIdentifier(connection.InPortIdentifier);
                        }
                    }
                    if (destPort != null && srcPort != null)
                    { 
                        destPort.Connect(srcPort);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            HashSet<DesignTimeConnection> connectionsToBeRemoved = new HashSet<DesignTimeConnection>();
            DesignTimeBlock block = _model.FindBlockByBlockId(_blockId);
            // Undo requires the block to exist; otherwise it throws InvalidOperationException
            // naming the ID.
            if (block == null)
            {
                throw new InvalidOperationException(String.Format("No block with id: {0} found.",_blockId));
            }
            // A new node on each undo, so the snapshot matches the block as it is when undone.
            _persistentNode = new PersistentWorkflowBlock();
            _persistentNode.Ports = new List<PersistentWorkflowPort>();
            _persistentNode.Properties = new List<PersistentWorkflowProperty>();
            _persistentNode.InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>();

            _oldConnections.Clear();
            // Whatever connections SavePersistentBlock puts into the set are saved before the
            // block is removed; the HashSet holds each connection once.
            block.SavePersistentBlock(_persistentNode, connectionsToBeRemoved);
            foreach (DesignTimeConnection connection in connectionsToBeRemoved)
            {
                PersistentWorkflowConnection destPort = new PersistentWorkflowConnection();
                connection.SavePersistentConnection(destPort);
                _oldConnections.Add(destPort);
            }
            // Removal comes last, after the block and its connections have been written to the
            // snapshot.
            _model.RemoveDesignTimeBlock(block);
        }

        public override String GetUndoDescription()
        {
            return "Adding a Block";
        }

        public override string GetRedoDescription()
        {
            return "Adding a Block";
        }
    }
}
