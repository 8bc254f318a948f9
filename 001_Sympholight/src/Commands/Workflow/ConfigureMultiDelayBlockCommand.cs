/*
 * Applies a list of trigger entries to one multi-delay block as an undoable command, giving each
 * entry a port index, display names, a hold time, a value and a started-enabled flag. The
 * constructor snapshots the block, the connections on it and their signal flags. The first
 * ExecuteCore assigns free indices to new entries, writes the index array and groups the block's
 * ports and interchangeable inputs by index. It then applies each entry, saves the result to
 * newState and drops the view-model references; later runs reload newState instead. UnExecuteCore
 * restores missing signal flags, reloads the old block and reconnects the saved connections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Scripting.Compatibility;
using Sympholight.Workflow.ViewModel;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace Sympholight.Commands.Workflow
{
    public class ConfigureMultiDelayBlockCommand : AbstractCommand
    {
        // The hold-time input's range starts at 0 s and its default is 1 s
        // (MultiDelayBlock.CreateHoldTimeInputDescriptor).
        private const double HoldTimeLowerValueLimit = 0.0;
        private const double DefaultHoldTime = 1.0;

        private readonly IDesignTimeWorkflowModel model;
        private readonly Guid blockId;

        // old infos
        private readonly PersistentWorkflowBlock oldState;
        /// <summary>
        /// Null until the first execute; once set, execute takes the reload branch instead of
        /// rebuilding from the view models.
        /// </summary>
        private PersistentWorkflowBlock newState;
        /// <summary>
        /// Saved in the constructor, while the block's connections still exist, so undo can
        /// reconnect them.
        /// </summary>
        private readonly IList<PersistentWorkflowConnection> connections;
        /// <summary>
        /// Snapshots of the signal flags those connections use, so undo can recreate any flag
        /// removed in the meantime before reconnecting.
        /// </summary>
        private readonly IList<PersistentWorkflowSignalFlag> oldSignalFlags;

        // new infos
        private IList<TriggerTimeValueViewModel> newTriggerTimes;
        /// <summary>
        /// Index-to-ports-and-inputs map; the dictionary passed in is cleared and refilled during
        /// the first execute, and the field is set to null afterwards.
        /// </summary>
        private IDictionary<int, IList<object>> usedIndicesToIosMap;


        public ConfigureMultiDelayBlockCommand(IDesignTimeWorkflowModel model, Guid blockId, IList<TriggerTimeValueViewModel> triggerTimes, IDictionary<int, IList<object>> usedIndicesToIosMap, CommandManager.FocusDelegate focus)

            : base(focus)
        {
            this.model = model;
            this.blockId = blockId;

            this.newTriggerTimes = triggerTimes;
            this.usedIndicesToIosMap = usedIndicesToIosMap;

            // The block must exist when the command is built, or construction throws.
            IDesignTimeBlock block = this.model.FindBlockByBlockId(this.blockId);
            if (block == null)
            {
                throw new InvalidOperationException(Loc.Get("#BlockComparison_ErrEditOldBlocknotFound") + this.blockId + Loc.Get("#BlockComparison_ErrEditOldBlocknotFoundLastPart"));
            }

            HashSet<IDesignTimeConnection> connectionsSet = new HashSet<IDesignTimeConnection>();
            // SavePersistentBlock also fills connectionsSet with the block's connections, which
            // are then saved one by one.
            this.oldState = PersistentModelWriter.SavePersistentBlock(block, connectionsSet);
            if (this.oldState == null)
            {
                throw new InvalidOperationException(Loc.Get("#Commands_ErrComparison_Dump") + block.DisplayName + Loc.Get("#Commands_ErrComparison_DumpLastPart"));
            }

            this.connections = new List<PersistentWorkflowConnection>(connectionsSet.Count);
            this.oldSignalFlags = new List<PersistentWorkflowSignalFlag>();

            foreach (IDesignTimeConnection connection in connectionsSet)
            {
                PersistentWorkflowConnection persistentConnection = PersistentModelWriter.SavePersistentConnection(connection);
                this.connections.Add(persistentConnection);

                // A flag is saved only for connections whose signal flag id is not Guid.Empty.
                if (connection.SignalFlagId != Guid.Empty)
                {
                    PersistentWorkflowSignalFlag flag = PersistentModelWriter.SavePersistentSignalFlag(this.model.GetSignalFlag(connection.SignalFlagId));
                    this.oldSignalFlags.Add(flag);
                }
            }
        }

        protected override void ExecuteCore()
        {
            IDesignTimeBlock block = this.model.FindBlockByBlockId(this.blockId);
            if (block == null)
            {
                throw new InvalidOperationException(Loc.Get("#BlockComparison_ErrEditOldBlocknotFound") + this.blockId + Loc.Get("#BlockComparison_ErrEditOldBlocknotFoundLastPart"));
            }

            // BeginUpdate and EndUpdate bracket the changes to the block on both the first-run and
            // reload paths.
            block.BeginUpdate();

            if (this.newState == null)
            {
                List<TriggerTimeValueViewModel> newValueTimesList = new List<TriggerTimeValueViewModel>();

                // Starting from an empty map means indices held by entries that are no longer
                // listed become free again.
                this.usedIndicesToIosMap.Clear();
                List<int> indices = new List<int>();

                // Adjust index and build io lookup map
                for (int i = 0; i < this.newTriggerTimes.Count; i += 1)
                {
                    // Port index 0 marks a new entry that still needs a free index; entries that
                    // already have an index reserve it in the map first, so new entries cannot
                    // take it.
                    if (this.newTriggerTimes[i].PortIndex == 0)
                    {
                        newValueTimesList.Add(this.newTriggerTimes[i]);
                        indices.Add(0);
                    }
                    else
                    {
                        indices.Add(this.newTriggerTimes[i].PortIndex);
                        // Dictionary.Add throws if two listed entries carry the same non-zero
                        // index.
                        usedIndicesToIosMap.Add(this.newTriggerTimes[i].PortIndex, new List<object>());
                    }
                }

                // Example: entries with indices [2, 0, 0] reserve 2. The first new entry gets 1,
                // giving [2, 1, 0]; the second skips 1 and 2 and gets 3, giving [2, 1, 3].
                for (int i = 0; i < newValueTimesList.Count; i += 1)
                {
                    // Each new entry takes the lowest index from 1 on that no entry uses yet;
                    // index 0 stays the marker of a new entry.
                    int currentIdx = 1;
                    while (usedIndicesToIosMap.ContainsKey(currentIdx))
                    {
                        currentIdx += 1;
                    }
                    // Writes the chosen index into the first slot that is still zero, which is
                    // this new entry's slot because new entries are met in list order.
                    for (int j = 0; j < indices.Count; j += 1)
                    {
                        if (indices[j] == 0)
                        {
                            indices[j] = currentIdx;
                            break;
                        }
                    }

                    // Setting the view model's index lets the later lookup by vm.PortIndex find
                    // this entry's group.
                    newValueTimesList[i].PortIndex = currentIdx;
                    usedIndicesToIosMap.Add(currentIdx, new List<object>());
                }

                // The array keeps the order of the listed entries, one index per entry.
                block.SetPropertyValue(MultiDelayBlock.TriggerIndices, indices.ToArray());

                // update the incoming data
                foreach (var indexAndIos in this.usedIndicesToIosMap)
                {
                    // Collects the ports whose identifiers equal the state or started identifiers
                    // built for this index.
                    for (int i = 0; i < block.Ports.Count; i += 1)
                    {
                        if (block.Ports[i].Identifier.Equals(MultiDelayBlock.CreateStatePortDescriptorIdentifier(indexAndIos.Key)) || block.Ports[i].Identifier.Equals(MultiDelayBlock.CreateStartedPortDescriptorIdentifier(indexAndIos.Key)))
                        {
                            indexAndIos.Value.Add(block.Ports[i]);
                        }
                    }

                    // Same for the hold-time and value inputs of this index; the lists filled here
                    // are the ones the loop below walks.
                    for (int i = 0; i < block.InterchangeableInputs.Count; i += 1)
                    {
                        if (block.InterchangeableInputs[i].Identifier.Equals(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(indexAndIos.Key)) || block.InterchangeableInputs[i].Identifier.Equals(MultiDelayBlock.CreateValueInputDescriptorIdentifier(indexAndIos.Key)))
                        {
                            indexAndIos.Value.Add(block.InterchangeableInputs[i]);
                        }
                    }
                }

                for (int count = 0; count < this.newTriggerTimes.Count; count += 1)
                {
                    TriggerTimeValueViewModel vm = this.newTriggerTimes[count];

                    // Every entry now has a non-zero index that is a key in the map, so this
                    // lookup finds a list for each of them.
                    IList<object> ios = this.usedIndicesToIosMap[vm.PortIndex];
                    for (int i = 0; i < ios.Count; i += 1)
                    {
                        // Each list holds ports and interchangeable inputs; a cast tells them
                        // apart.
                        IDesignTimePort port = ios[i] as IDesignTimePort;
                        if (port != null)
                        {
                            // Ports are renamed by identifier prefix; a port matching neither
                            // prefix keeps its display name.
                            if (port.Identifier.StartsWith("value", StringComparison.InvariantCulture))
                            {
                                port.DisplayName = vm.Name + Loc.Get("#MultiDelayBlock_Input_Value_DisplayName");
                            }
                            else if (port.Identifier.StartsWith("triggered", StringComparison.InvariantCulture))
                            {
                                port.DisplayName = vm.Name + Loc.Get("#MultiDelayBlock_Output_Triggered_DisplayName");
                            }
                        }
                        else
                        {
                            IDesignTimeInterchangeableInput input = ios[i] as IDesignTimeInterchangeableInput;
                            if (input != null)
                            {
                                // Inputs are told apart by whether the identifier starts with the
                                // text built for index 0.
                                if (input.Identifier.StartsWith(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(0), StringComparison.InvariantCulture))
                                {
                                    // The name goes on the current content whether that is a
                                    // property or a port; only a property also gets a value.
                                    input.CurrentContent.DisplayName = vm.Name + Loc.Get("#MultiDelayBlock_HoldTime_Input_DisplayName");

                                    if (input.CurrentContentType == InterchangeableInputType.Property)
                                    {
                                        IDesignTimeBlockProperty property = (IDesignTimeBlockProperty)input.CurrentContent;
                                        double seconds = vm.Duration.TotalSeconds;
                                        // Negative durations fall back to the default: -2 s gives
                                        // 1.0, while 0 s and 2.5 s stay 0.0 and 2.5.
                                        property.Value = seconds < HoldTimeLowerValueLimit ? DefaultHoldTime : seconds;
                                    }
                                }
                                else if (input.Identifier.StartsWith(MultiDelayBlock.CreateValueInputDescriptorIdentifier(0), StringComparison.InvariantCulture))
                                {
                                    input.CurrentContent.DisplayName = vm.Name + Loc.Get("#MultiDelayBlock_Input_Value_DisplayName");

                                    if (input.CurrentContentType == InterchangeableInputType.Property)
                                    {
                                        IDesignTimeBlockProperty property = (IDesignTimeBlockProperty)input.CurrentContent;
                                        try
                                        {
                                            string value = vm.Value;
                                            if (vm.ValueType == typeof(double))
                                            {
                                                // The comma becomes a dot, so text such as "1,5"
                                                // converts to 1.5 under the invariant culture.
                                                value = value.Replace(',', '.');
                                            }

                                            // If the text cannot be converted to the entry's type,
                                            // the exception is caught and the property keeps its
                                            // previous value.
                                            property.Value = Convert.ChangeType(value, vm.ValueType, CultureInfo.InvariantCulture);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The started-enabled property for the entry's index takes the entry's Trigger
                    // value.
                    block.FindPropertyByIdentifier(MultiDelayBlock.CreateStartedEnabledPropertyDescriptorIdentifier(vm.PortIndex)).Value = vm.Trigger;
                }

                this.newState = new PersistentWorkflowBlock();
                HashSet<IDesignTimeConnection> tmp = new HashSet<IDesignTimeConnection>();
                // Snapshot of the edited block, kept for redo.
                this.newState = PersistentModelWriter.SavePersistentBlock(block, tmp);
                if (this.newState == null)
                {
                    throw new InvalidOperationException(Loc.Get("#Commands_ErrComparison_Dump") + block.DisplayName + Loc.Get("#Commands_ErrComparison_DumpLastPart"));
                }

                // Dropping the view-model references leaves newState as the only source for later
                // executes.
                this.newTriggerTimes = null;
                this.usedIndicesToIosMap = null;
            }
            else
            {
                block = this.model.FindBlockByBlockId(this.blockId);
                if (block == null)
                {
                    throw new InvalidOperationException(Loc.Get("#BlockComparison_ErrEditOldBlocknotFound") + this.blockId + Loc.Get("#BlockComparison_ErrEditOldBlocknotFoundLastPart"));
                }

                // Redo path: the block is reloaded from the snapshot taken on the first execute,
                // and a failed load throws.
                if (!block.LoadPersistentBlock(this.newState))
                {
                    throw new InvalidOperationException(Loc.Get("#Commands_ErrComparison_Create") + block.DisplayName);
                }
            }

            block.EndUpdate();
        }

        protected override void UnExecuteCore()
        {
            IDesignTimeBlock block = this.model.FindBlockByBlockId(this.blockId);
            if (block == null)
            {
                throw new InvalidOperationException(Loc.Get("#BlockComparison_ErrEditOldBlocknotFound") + this.blockId + Loc.Get("#BlockComparison_ErrEditOldBlocknotFoundLastPart"));
            }

            block.BeginUpdate();

            // Flags come back before the connections, because the reconnect below passes each
            // connection's signal flag id.
            for (int i = 0; i < oldSignalFlags.Count; i += 1)
            {
                PersistentWorkflowSignalFlag flag = oldSignalFlags[i];
                if (this.model.GetSignalFlag(flag.Id) == null)
                {
                    // Only flags that the model no longer has are loaded again.
                    PersistentModelReader.LoadPersistentSignalFlag(this.model, flag, new List<IDesignTimePort>());
                }
            }

            // The old snapshot is loaded before reconnecting, so the connections are made on the
            // block's restored ports.
            if (!block.LoadPersistentBlock(this.oldState))
            {
                throw new InvalidOperationException(Loc.Get("#Commands_ErrComparison_Create") + block.DisplayName);
            }

            // Each saved connection is rebuilt from its block ids and port identifiers, together
            // with its signal flag id.
            for (int i = 0; i < this.connections.Count; i += 1)
            {
                PersistentWorkflowConnection conn = this.connections[i];
                IDesignTimePort inPort = this.FindPortByIdentifier(conn.InBlockId, conn.InPortIdentifier);
                IDesignTimePort outPort = this.FindPortByIdentifier(conn.OutBlockId, conn.OutPortIdentifier);
                inPort.Connect(outPort, conn.SignalFlagId);
            }

            block.EndUpdate();
        }

        /// <summary>
        /// Looks up the block in the model, then the port on it by identifier.
        /// </summary>
        private IDesignTimePort FindPortByIdentifier(Guid blockId, string identifier)
        {
            IDesignTimeBlock block = this.model.FindBlockByBlockId(blockId);
            return block.FindPortByIdentifier(identifier);
        }
    }
}
