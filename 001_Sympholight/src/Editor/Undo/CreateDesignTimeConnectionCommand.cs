/*
 * Connects two ports in the design-time workflow model as an undoable command, choosing a plain
 * connection, a type change on one port, or an inserted converter block. The constructor stores
 * only block ids and port identifiers, ordered outbound first, and every execute and undo looks
 * the live ports up again. ExecuteCore asks the source port whether it can connect and then picks
 * a path. Each connection it makes is saved into PersistentWorkflowConnection fields, which
 * UnExecuteCore reads to disconnect, remove any converter and restore a changed port type.
 */
using System;
using Sympholight.Undo;
using Sympholight.Workflow.ViewModel;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using log4net;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// When no connection gets made, _connection1 stays null and CoreCanUnExecute reports false, so
    /// the command cannot be undone.
    /// </summary>
    public sealed class CreateDesignTimeConnectionCommand : AbstractCommand
    {
        /// <summary>
        /// The model holds the blocks; the command keeps only ids because undo and redo can
        /// recreate block objects.
        /// </summary>
        private readonly DesignTimeWorkflowModel _model;
        private readonly Guid _block1Id;
        private readonly string _port1Id;
        private readonly Guid _block2Id;
        private readonly string _port2Id;
        /// <summary>
        /// A snapshot of the converter block taken when it is first created, so a later redo
        /// reloads the same block, with the same Id, instead of creating a new one.
        /// </summary>
        private PersistentWorkflowBlock _converterBlock;
        /// <summary>
        /// The first link of the connection, starting at the outbound port. UnExecuteCore needs it,
        /// and a null value means there is nothing to undo.
        /// </summary>
        private PersistentWorkflowConnection _connection1;
        /// <summary>
        /// Set only when a converter is inserted; it holds the converter-to-port2 link.
        /// </summary>
        private PersistentWorkflowConnection _connection2;
        /// <summary>
        /// Port 2's data type from before it was changed to match port 1. It is non-null only while
        /// that change is in effect.
        /// </summary>
        private BlockDataType _originalDataType;

        /// <summary>
        /// The ports can be passed in either order. For example, a drag from an inbound port to an
        /// outbound one swaps them, so the "1" fields always name the outbound side and the "2"
        /// fields the inbound side.
        /// </summary>
        public CreateDesignTimeConnectionCommand(DesignTimeWorkflowModel model,
            PortViewModel port1ViewModel, PortViewModel port2ViewModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _model = model;

            var block1 = _model.FindBlockByBlockId(port1ViewModel.Owner.Id);
            var port1 = block1.FindPortByIdentifier(port1ViewModel.Id);
            var block2 = _model.FindBlockByBlockId(port2ViewModel.Owner.Id);
            var port2 = block2.FindPortByIdentifier(port2ViewModel.Id);
            if (port1.Direction == PortDirections.OutBound)
            {
                _block1Id = block1.Id;
                _port1Id = port1.Identifier;
                _block2Id = block2.Id;
                _port2Id = port2.Identifier;
            }
            else if (port1.Direction == PortDirections.InBound)
            {
                _block1Id = block2.Id;
                _port1Id = port2.Identifier;
                _block2Id = block1.Id;
                _port2Id = port1.Identifier;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger("Application", "Editor");
        private static readonly ILog NoConvertLog = LogManager.GetLogger("NoConvert", "Editor");

        /// <summary>
        /// Each execute and redo runs the full decision again because UnExecuteCore clears
        /// _connection1, so the chosen path can differ if the ports changed in the meantime.
        /// </summary>
        protected override void ExecuteCore()
        {
            // find the blocks and ports
            var port1 = GetPort(_block1Id, _port1Id);
            var port2 = GetPort(_block2Id, _port2Id);

            if (port1 == null) throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _port1Id, _block1Id));

            if (port2 == null) throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _port2Id, _block2Id));

            // find model ports and connect them
            if (_connection1 == null)
            {
                // Yes connects directly. OnlyWithConversion first tries to retype one side.
                // ConvertedOnly needs a converter block.
                var result = port1.RequestConnect(port2);
                if (result == Connectable.Yes)
                {
                    var dtc = port1.Connect(port2);
                    _connection1 = new PersistentWorkflowConnection();
                    dtc.SavePersistentConnection(_connection1);
                }
                else if (result == Connectable.OnlyWithConversion)
                {
                    var p1 = port1 as DesignTimeDataPort;
                    var p2 = port2 as DesignTimeDataPort;
                    if (p1 != null && p2 != null)
                    {
                        NoConvertLog.Info("Info: need converter between " + port1.DisplayName + " of type " + (port1 as DesignTimeDataPort).CurrentDataType + " and " + port2.DisplayName + " of type " + (port2 as DesignTimeDataPort).CurrentDataType + ".");
                        // First fallback: let port 1 take port 2's type so the two connect
                        // directly.
                        if (p1.RequestTypeChange(p2.CurrentDataType))
                        {
                            var dtc = port1.Connect(port2);
                            _connection1 = new PersistentWorkflowConnection();
                            dtc.SavePersistentConnection(_connection1);
                        }
                        else if (p2.Connections.Count == 0)
                        {
                            // UnExecuteCore restores this value on the inbound port.
                            _originalDataType = p2.CurrentDataType;
                            p2.CurrentDataType = p1.CurrentDataType;
                            var dtc = port1.Connect(port2);
                            _connection1 = new PersistentWorkflowConnection();
                            dtc.SavePersistentConnection(_connection1);
                        }
                        else
                        {
                            // Last fallback: neither type can change, so a converter block is
                            // placed between the two ports.
                            CreateConverterBlock(p1, p2);
                        }
                    }
                    else
                    {
                        Log.Error("Port1 '" + port1.DisplayName + "' and port2 '" + port2.DisplayName + "' can only be connected with a converter block.");
                        // Returns without a connection, so _connection1 stays null.
                        return;
                    }
                }
                else if (result == Connectable.ConvertedOnly) // if port1 can only be connected with converter and port2 supports it
                {
                    var p1 = port1 as DesignTimeDataPort;
                    var p2 = port2 as DesignTimeDataPort;
                    if (p1 != null && p2 != null)
                    {
                        // A converter is inserted only when port 2's type lists port 1's type with
                        // a second value below 2. If no entry matches, nothing is connected.
                        var convertableTypes = p2.CurrentDataType.GetConvertableTypes();
                        for (int i = 0; i < convertableTypes.Count; i++)
                        {
                            if (convertableTypes[i].Item1 == p1.CurrentDataType && convertableTypes[i].Item2 < 2)
                            {
                                CreateConverterBlock(p1, p2);
                                break;
                            }
                        }
                    }
                    else
                    {
                        Log.Error("Port1 '" + port1.DisplayName + "' and port2 '" + port2.DisplayName + "' can only be connected with a converter block.");
                    }
                }
            }
        }

        /// <summary>
        /// Creates or restores a converter block and wires it port1 -&gt; converter -&gt; port2.
        /// _connection1 holds the port1 link and _connection2 holds the port2 link, which is the
        /// order UnExecuteCore relies on.
        /// </summary>
        private void CreateConverterBlock(DesignTimeDataPort port1, DesignTimeDataPort port2)
        {
            // The converter is placed at the midpoint of the two blocks. For example, block X
            // values of 100 and 300 give x = 200.
            var block1 = GetBlock(_block1Id);
            var block2 = GetBlock(_block2Id);

            var x = (block1.X + block2.X) / 2f;
            var y = (block1.Y + block2.Y) / 2f;

            ConverterDesignTimeBlock converter;
            if (_converterBlock != null)
            {
                // Redo path: the saved snapshot is loaded back into the model, so the converter
                // keeps its earlier id and settings.
                converter = (ConverterDesignTimeBlock)_model.LoadPersistentBlock(_converterBlock);
            }
            else
            {
                // The block-creation command runs inline rather than through the undo stack, so
                // removing the converter is done by this command's own UnExecuteCore.
                var createBlockCommand = new CreateDesignTimeBlockCommand(_model, ConverterBlock.Type, x, y, _model.CurrentTab.TabIdentifier, "", WorkflowScheduleModes.FRAME_BASED, Guid.Empty, SetFocus);

                createBlockCommand.Execute();
                converter = _model.FindBlockByBlockId(createBlockCommand.BlockId) as ConverterDesignTimeBlock;
                if (converter != null)
                {
                    //save the block in persistent for the undo
                    _converterBlock = new PersistentWorkflowBlock
                    {
                        Ports = new System.Collections.Generic.List<PersistentWorkflowPort>(),
                        Properties = new System.Collections.Generic.List<PersistentWorkflowProperty>(),
                        InterchangeableInputs = new System.Collections.Generic.List<PersistentWorkflowInterchangeableInput>()
                    };

                    var dtc = new System.Collections.Generic.HashSet<DesignTimeConnection>();
                    // The snapshot is filled right after creation, before any of the converter's
                    // ports are connected.
                    converter.SavePersistentBlock(_converterBlock, dtc);

                }
            }

            //connect the port
            var portIn = converter?.GetPort(ConverterBlock.PortIn) as DesignTimeDataPort;
            DesignTimeDataPort portOut = null;
            // The converter input must accept port 1's type. If it cannot, no link is made and
            // _connection1 stays null.
            if (portIn != null && portIn.RequestTypeChange(port1.CurrentDataType))
            {
                var dtc = port1.Connect(portIn);

                _connection1 = new PersistentWorkflowConnection();
                dtc.SavePersistentConnection(_connection1);

                // The first outbound data port of the converter is used as its output.
                for (int i = 0; i < converter.Ports.Count; i++)
                {
                    if (converter.Ports[i].Direction == PortDirections.OutBound && converter.Ports[i] is DesignTimeDataPort)
                    {
                        portOut = (DesignTimeDataPort)converter.Ports[i];
                        break;
                    }
                }

                if (portOut != null)
                {
                    // The output is set to port 2's type, so the converter delivers the type the
                    // inbound port already has.
                    portOut.CurrentDataType = port2.CurrentDataType;  // force to provide original type
                    var dtc2 = portOut.Connect(port2);

                    _connection2 = new PersistentWorkflowConnection();
                    dtc2.SavePersistentConnection(_connection2);
                }
            }
        }

        public override string GetUndoDescription()
        {
            const string description = "Delete connection";
            return description;
        }

        public override string GetRedoDescription()
        {
            const string description = "Create connection";
            return description;
        }

        /// <summary>
        /// Both ports must still exist in the model. This matters after the blocks were deleted by
        /// other commands.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            var port1 = GetPort(_block1Id, _port1Id);
            var port2 = GetPort(_block2Id, _port2Id);
            return (port1 != null) && (port2 != null);
        }

        protected override bool CoreCanUnExecute()
        {
            return (_connection1 != null);
        }

        private DesignTimePort GetPort(Guid blockId, string portId)
        {
            var block = GetBlock(blockId);
            var port = block?.FindPortByIdentifier(portId);
            return port;
        }

        private DesignTimeBlock GetBlock(Guid blockId)
        {
            var block = _model.FindBlockByBlockId(blockId);
            return block;
        }

        protected override void UnExecuteCore()
        {
            // The ports are resolved from the saved connection rather than the constructor ids, so
            // in the converter case this finds port 1 and the converter input.
            var port1 = GetPort(_connection1.InBlockId, _connection1.InPortIdentifier);
            if (port1 == null)
            {
                throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _connection1.InPortIdentifier, _connection1.InBlockId));
            }
            var port2 = GetPort(_connection1.OutBlockId, _connection1.OutPortIdentifier);
            if (port2 == null)
            {
                throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _connection1.OutPortIdentifier, _connection1.OutBlockId));
            }

            port1.Disconnect(port2);

            // With a converter present, the second link is undone and the converter block is
            // removed from the model. _converterBlock is kept for a later redo.
            if (_converterBlock != null)
            {
                var port1Conv = GetPort(_connection2.InBlockId, _connection2.InPortIdentifier);
                if (port1Conv == null)
                {
                    throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _connection2.InPortIdentifier, _connection2.InBlockId));
                }
                port2 = GetPort(_connection2.OutBlockId, _connection2.OutPortIdentifier);
                if (port2 == null)
                {
                    throw new InvalidOperationException(string.Format("Port {0} not found in block {1}", _connection2.OutPortIdentifier, _connection2.OutBlockId));
                }

                port1Conv.Disconnect(port2);

                var converter = GetBlock(_converterBlock.Id);
                if (converter != null)
                {
                    _model.RemoveDesignTimeBlock(converter);
                }
            }

            // From here port1 is the In port of the first connection. That port is
            // restored to the type it had before the connect.
            if (_originalDataType != null)
            {
                var port2p = port1 as DesignTimeDataPort;
                if (port2p != null)
                {
                    port2p.CurrentDataType = _originalDataType;
                    _originalDataType = null;
                }
            }

            // Clearing both connections lets CoreCanUnExecute report false until the next execute
            // connects again.
            _connection1 = null;
            _connection2 = null;
        }
    }
}
