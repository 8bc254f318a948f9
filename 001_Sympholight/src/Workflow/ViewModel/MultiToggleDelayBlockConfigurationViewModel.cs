/*
 * Backs a dialog that edits the trigger entries of a multi-toggle delay block. The constructor
 * reads the block's trigger indices, hold-time inputs, value inputs and started-enabled flags into
 * a list of entry view models. It also builds a map from each trigger index to that trigger's
 * ports and inputs. The commands add, remove and reorder entries and keep their
 * predecessor/successor links matching the list order. Any change to the list or to an entry sets
 * IsDirty. Apply records a configuration command carrying the entries and the map with the
 * undo/redo manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Base.Data;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using Sympholight.Common.Commands;
using SympholightCore;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using CommandManager = Sympholight.Commands.CommandManager;

namespace Sympholight.Workflow.ViewModel
{
    public class MultiToggleDelayBlockConfigurationViewModel : AbstractModelBase
    {
        /// <summary>
        /// TriggerTimes must exist before InitializeTriggerTimesFromBlock fills it. IsDirty is
        /// reset last because loading can set it: setting each entry's Trigger after subscribing to
        /// PropertyChanged, or adding a default entry. The map is empty exactly when the block has
        /// no trigger indices, so that case gets one default entry.
        /// </summary>
        public MultiToggleDelayBlockConfigurationViewModel(CommandManager undoRedoManager, DesignTimeBlock block)
        {
            TriggerTimes = new DeferrableObservableCollection<TriggerTimeValueViewModel>();
            this.undoRedoManager = undoRedoManager;
            this.block = block;
            InitializeTriggerTimesFromBlock();
            if (indexToConnectionMap.Count == 0)
                CreateDefaultEntry();
            IsDirty = false;
        }

        public ICommand AddTriggerTimeCommand
        {
            // The command is created on first access and cached, so the binding always gets the
            // same instance.
            get { return addTriggerTimeCommand ?? (addTriggerTimeCommand = new RelayCommand(AddTrigger)); }
        }

        public ICommand RemoveTriggerTimeCommand
        {
            get
            {
                // The predicate keeps the last remaining entry from being removed.
                return removeTriggerTimeCommand ??
                       (removeTriggerTimeCommand = new RelayCommand(RemoveTrigger, param => TriggerTimes.Count > 1));
            }
        }

        public ICommand MoveItemUpCommand
        {
            get
            {
                // Only an entry with a predecessor, meaning not the first one, can move up, so
                // MoveItemUp never inserts at index -1.
                return moveItemUpCommand ?? (moveItemUpCommand = new RelayCommand(MoveItemUp,
                                                                                  param =>
                                                                                  ((TriggerTimeValueViewModel) param)
                                                                                      ?.Predecessor != null));
            }
        }

        public ICommand MoveItemDownCommand
        {
            get
            {
                // Only an entry with a successor, meaning not the last one, can move down, so
                // MoveItemDown never inserts past the end.
                return moveItemDownCommand ?? (moveItemDownCommand = new RelayCommand(MoveItemDown,
                                                                                      param =>
                                                                                      ((TriggerTimeValueViewModel) param)
                                                                                          ?.Successor != null));
            }
        }

        public ICommand ApplyCommand
        {
            // Apply is gated on IsDirty. ApplyAndClose has no such gate and records a command even
            // with no changes.
            get { return applyCommand ?? (applyCommand = new RelayCommand(Apply, param => IsDirty)); }
        }

        public ICommand ApplyAndCloseDialogCommand
        {
            get { return applyAndCloseDialogCommand ?? (applyAndCloseDialogCommand = new RelayCommand(ApplyAndClose)); }
        }

        public ICommand CloseDialogCommand
        {
            get { return closeDialogCommand ?? (closeDialogCommand = new RelayCommand(Close)); }
        }

        public ObservableCollection<TriggerTimeValueViewModel> TriggerTimes { get; }

        /// <summary>
        /// Raises PropertyChanged only on an actual change, so repeated sets of true do not spam
        /// the binding.
        /// </summary>
        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (value != isDirty)
                {
                    isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Inserts a new entry directly after the given one, copying its duration, and splices it
        /// into the linked chain. For example, with A→B, adding after A gives A→N→B. B's
        /// predecessor is redirected before A's successor is overwritten, because A.Successor is
        /// the only route to B.
        /// </summary>
        private void AddTrigger(object obj)
        {
            var currentTrigger = (TriggerTimeValueViewModel) obj;
            string newName = uniqueNameHelper.RegisterName("TriggerDelayTime");
            newName = newName.Equals("TriggerDelayTime") ? "TriggerDelayTime<none>" : newName;
            var newTrigger = new TriggerTimeValueViewModel(newName, currentTrigger.Duration, 0, currentTrigger,
                                                           currentTrigger.Successor,
                                                           uniqueNameHelper, checked((int) TriggerTypes.Edit));
            if (currentTrigger.Successor != null)
            {
                Debug.Assert(currentTrigger.Successor.Predecessor != null);
                currentTrigger.Successor.Predecessor = newTrigger;
            }
            currentTrigger.Successor = newTrigger;
            int i = TriggerTimes.IndexOf(currentTrigger) + 1;
            TriggerTimes.Insert(i, newTrigger);
            // The entry is subscribed so that later edits inside it mark the dialog dirty.
            newTrigger.PropertyChanged += PropertyChangedCallback;
            IsDirty = true;
        }

        /// <summary>
        /// Unlinks the entry by joining its neighbours directly. For example, A→X→B becomes A→B. It
        /// then removes the entry from the list, releases its name and unsubscribes it.
        /// </summary>
        private void RemoveTrigger(object obj)
        {
            var triggerTimeValueViewModel = (TriggerTimeValueViewModel) obj;
            if (triggerTimeValueViewModel.Predecessor != null)
            {
                Debug.Assert(triggerTimeValueViewModel.Predecessor.Successor == triggerTimeValueViewModel);
                triggerTimeValueViewModel.Predecessor.Successor = triggerTimeValueViewModel.Successor;
            }
            if (triggerTimeValueViewModel.Successor != null)
            {
                Debug.Assert(triggerTimeValueViewModel.Successor.Predecessor == triggerTimeValueViewModel);
                triggerTimeValueViewModel.Successor.Predecessor = triggerTimeValueViewModel.Predecessor;
            }
            TriggerTimes.Remove(triggerTimeValueViewModel);
            // Guarantees the list never stays empty.
            if (TriggerTimes.Count == 0)
                CreateDefaultEntry();
            uniqueNameHelper.ReleaseName(triggerTimeValueViewModel.Name.Equals("TriggerDelayTime<none>")
                                             ? "TriggerDelayTime"
                                             : triggerTimeValueViewModel.Name);
            triggerTimeValueViewModel.PropertyChanged -= PropertyChangedCallback;
            IsDirty = true;
        }

        /// <summary>
        /// Removes the entry and reinserts it one slot earlier. For example, moving index 2 in
        /// [A,B,C] gives [A,C,B]. All links are then rebuilt from the new order instead of being
        /// patched.
        /// </summary>
        private void MoveItemUp(object obj)
        {
            TriggerTimeValueViewModel toBeMovedItem = (TriggerTimeValueViewModel) obj;
            int index = TriggerTimes.IndexOf(toBeMovedItem);
            TriggerTimes.RemoveAt(index);
            TriggerTimes.Insert(index - 1, toBeMovedItem);
            ConnectTvvmEntries();
            IsDirty = true;
        }

        /// <summary>
        /// Removes the entry and reinserts it one slot later. For example, moving index 0 in
        /// [A,B,C] gives [B,A,C]. At most Count-1 is reached, because the command requires a
        /// successor.
        /// </summary>
        private void MoveItemDown(object obj)
        {
            TriggerTimeValueViewModel toBeMovedItem = (TriggerTimeValueViewModel) obj;
            int index = TriggerTimes.IndexOf(toBeMovedItem);
            TriggerTimes.RemoveAt(index);
            TriggerTimes.Insert(index + 1, toBeMovedItem);
            ConnectTvvmEntries();
            IsDirty = true;
        }

        private void Apply(object obj)
        {
            InsertValuesIntoBlockAndRecordForUndo();
            // IsDirty is cleared after applying, so Apply is unavailable until the next change.
            IsDirty = false;
        }

        /// <summary>
        /// Records the configuration and closes the window without clearing IsDirty.
        /// </summary>
        private void ApplyAndClose(object obj)
        {
            InsertValuesIntoBlockAndRecordForUndo();
            Close(obj);
        }

        private void PropertyChangedCallback(object sender, PropertyChangedEventArgs par)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Loads the dialog state in three passes. The first pass builds one entry per trigger
        /// index in stored order and chains the entries. The second pass copies value-input
        /// contents onto the matching entries. The third pass gathers each index's ports and inputs
        /// into indexToConnectionMap. A repeated trigger index would make Dictionary.Add throw.
        /// </summary>
        private void InitializeTriggerTimesFromBlock()
        {
            TriggerTimeValueViewModel previous = null;
            int[] triggerIndices = block.GetProperty(MultiToggleDelayBlock.TriggerIndices).Value;
            for (int i = 0; i < triggerIndices.Length; i += 1)
            {
                // Compile mapping to restore connections afterwards
                indexToConnectionMap.Add(triggerIndices[i], new List<object>());

                // Intialize unique name register
                DesignTimeInterchangeableInput holdTimeInput =
                    block.FindInputByIdentifier(
                        MultiToggleDelayBlock.CreateHoldTimeInputDescriptorIdentifier(triggerIndices[i]));
                // Strips the trailing " HoldTime" (9 characters) from the display name, so "Ramp
                // HoldTime" yields "Ramp". This assumes every hold-time display name carries that
                // suffix.
                string internalName = holdTimeInput.Displayname.Substring(0, holdTimeInput.Displayname.Length - " HoldTime".Length);
                // Existing names are registered first, so newly generated names do not collide
                // with them.
                uniqueNameHelper.RegisterNameWithoutCheck(internalName);

                // Initialize UI model
                TimeSpan duration = holdTimeInput.CurrentContentType == InterchangeableInputType.Property
                                        ? TimeSpan.FromSeconds(((DesignTimeBlockProperty<double>) holdTimeInput.CurrentContent).Value)
                                        : TimeSpan.Zero;
                var tvvm = new TriggerTimeValueViewModel(internalName, duration, 0, null, null,
                                                         uniqueNameHelper, triggerIndices[i])
                {
                    RelativeTriggerTimeIsEditable = holdTimeInput.CurrentContentType == InterchangeableInputType.Link
                };
                TriggerTimes.Add(tvvm);
                if (previous != null)
                {
                    previous.Successor = tvvm;
                    tvvm.Predecessor = previous;
                }
                previous = tvvm;
                tvvm.PropertyChanged += PropertyChangedCallback;

                // Set initial configuration
                DesignTimeBlockProperty startedEnabledProperty =
                    block.FindPropertyByIdentifier(
                        MultiToggleDelayBlock.CreateStartedEnabledPropertyDescriptorIdentifier(triggerIndices[i]));
                // This runs after the PropertyChanged subscription, so it can set IsDirty. The
                // constructor clears it afterwards.
                tvvm.Trigger = ((DesignTimeBlockProperty<Boolean>)startedEnabledProperty).Value;
            }

            // Initialize value input content
            for (int i = 0; i < block.InterchangeableInputs.Count; i += 1)
            {
                DesignTimeInterchangeableInput input = block.InterchangeableInputs[i];
                // Only property-backed inputs whose identifier starts with "ValueInput_" carry a
                // local value. The numeric suffix selects the entry: "ValueInput_3" parses to 3
                // and is matched against PortIndex. A non-numeric suffix would make int.Parse
                // throw.
                if (input.Identifier.StartsWith("ValueInput_", StringComparison.Ordinal) &&
                    input.CurrentContentType == InterchangeableInputType.Property)
                {
                    int index = int.Parse(input.Identifier.Substring("ValueInput_".Length));
                    for (int j = 0; j < TriggerTimes.Count; j += 1)
                    {
                        if (TriggerTimes[j].PortIndex == index)
                        {
                            DesignTimeBlockProperty valueProperty = (DesignTimeBlockProperty) input.CurrentContent;
                            TriggerTimes[j].ValueIsEditable = input.CurrentContentType == InterchangeableInputType.Link;
                            // ValueType is stored alongside the string form so the entry knows
                            // what type the text represents.
                            TriggerTimes[j].ValueType = valueProperty.Value.GetType();
                            TriggerTimes[j].Value = valueProperty.Value.ToString();
                            // Stops at the first entry with that port index.
                            break;
                        }
                    }
                }
            }

            // Compile mapping to restore connections afterwards
            foreach (KeyValuePair<int, IList<object>> entry in indexToConnectionMap)
            {
                // Collects the state and started ports whose identifiers are derived from this
                // trigger index.
                for (int i = 0; i < block.Ports.Count; i += 1)
                {
                    if (block.Ports[i].Identifier.Equals(MultiToggleDelayBlock.CreateStatePortDescriptorIdentifier(entry.Key)) ||
                        block.Ports[i].Identifier.Equals(MultiToggleDelayBlock.CreateStartedPortDescriptorIdentifier(entry.Key)))
                    {
                        entry.Value.Add(block.Ports[i]);
                    }
                }

                // Collects the hold-time and value inputs for the same index. Together with the
                // ports, these are the objects tied to that trigger.
                for (int i = 0; i < block.InterchangeableInputs.Count; i += 1)
                {
                    if (block.InterchangeableInputs[i].Identifier.Equals(MultiToggleDelayBlock.CreateHoldTimeInputDescriptorIdentifier(entry.Key)) ||
                        block.InterchangeableInputs[i].Identifier.Equals(MultiToggleDelayBlock.CreateValueInputDescriptorIdentifier(entry.Key)))
                    {
                        entry.Value.Add(block.InterchangeableInputs[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the doubly linked chain from list order in two passes: clear every link, then
        /// link each neighbouring pair. With one entry, the second loop does nothing and the entry
        /// has no neighbours.
        /// </summary>
        private void ConnectTvvmEntries()
        {
            for (int i = 0; i < TriggerTimes.Count; i += 1)
            {
                TriggerTimes[i].Predecessor = null;
                TriggerTimes[i].Successor = null;
            }
            for (int i = 0; i < TriggerTimes.Count - 1; i += 1)
            {
                TriggerTimes[i].Successor = TriggerTimes[i + 1];
                TriggerTimes[i + 1].Predecessor = TriggerTimes[i];
            }
        }

        /// <summary>
        /// Passes the live entry list and the connection map to the configuration command and
        /// records that command with the undo/redo manager.
        /// </summary>
        private void InsertValuesIntoBlockAndRecordForUndo()
        {
            undoRedoManager.RecordCommand(new ConfigureMultiTriggerDelayBlockCommand(block.Owner, block.Id, TriggerTimes, indexToConnectionMap, A.RibbonTabSwitcher.FocusWorkflowDesigner));
        }

        /// <summary>
        /// The command parameter must be the dialog's RibbonWindow. Any other object fails the
        /// cast.
        /// </summary>
        private static void Close(object obj)
        {
            var window = ((RibbonWindow) obj);
            window.Close();
        }

        private void CreateDefaultEntry()
        {
            if (TriggerTimes.Count == 0)
            {
                string newName = uniqueNameHelper.RegisterName("TriggerDelayTime");
                newName = newName.Equals("TriggerDelayTime") ? "TriggerDelayTime<none>" : newName;
                TriggerTimeValueViewModel newTrigger = new TriggerTimeValueViewModel(newName, TimeSpan.FromSeconds(1),
                                                                                     0, null, null,
                                                                                     uniqueNameHelper, checked((int) TriggerTypes.Enable));
                TriggerTimes.Add(newTrigger);
                IsDirty = true;
                newTrigger.PropertyChanged += PropertyChangedCallback;
            }
        }

        /// <summary>
        /// Receives the configuration command built on apply.
        /// </summary>
        private readonly CommandManager undoRedoManager;
        private readonly DesignTimeBlock block;
        /// <summary>
        /// Maps a trigger index to that trigger's ports and interchangeable inputs. It is built
        /// once at load and handed to every recorded command.
        /// </summary>
        private readonly Dictionary<int, IList<object>> indexToConnectionMap = new Dictionary<int, IList<object>>();
        private bool isDirty;
        private ICommand addTriggerTimeCommand;
        private ICommand removeTriggerTimeCommand;
        private ICommand moveItemUpCommand;
        private ICommand moveItemDownCommand;
        private ICommand applyCommand;
        private ICommand applyAndCloseDialogCommand;
        private ICommand closeDialogCommand;
        /// <summary>
        /// Tracks the entry names in use. Entries are created with this same instance, and names
        /// are released when entries are removed.
        /// </summary>
        private readonly UniqueNameComponent uniqueNameHelper = new UniqueNameComponent();
    }
}
