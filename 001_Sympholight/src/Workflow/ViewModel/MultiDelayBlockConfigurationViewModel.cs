/*
 * The view model backs a dialog that edits the triggers of a multi-delay block. On construction it
 * reads the block's trigger indices, hold-time inputs, value inputs and start-enabled properties
 * into an ordered list of trigger rows, and adds one default row if the block has none. Each row
 * also keeps predecessor and successor links that the commands keep in step with list order, and
 * one name component shared by every row keeps trigger names unique. Edits set a dirty flag, and
 * Apply records one undoable configure command built from the rows and the ports and inputs
 * collected per trigger index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Torverex.Base.Data;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using Sympholight.Common.Commands;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using CommandManager = Sympholight.Commands.CommandManager;

namespace Sympholight.Workflow.ViewModel
{
	public partial class MultiDelayBlockConfigurationViewModel : AbstractModelBase
	{
		// Trigger names are "Trigger1", "Trigger2", ...; the hold-time input's display name is the
		// trigger name followed by the block's hold-time postfix, and a new trigger has no block
		// trigger index yet (the configure command gives port index 0 a free one).
		private const string NameBase = "Trigger";
		/// <summary>
		/// Number of trailing characters cut from a hold-time input's display name to recover the
		/// trigger name; the load code assumes every such display name ends with the postfix.
		/// </summary>
		private static readonly int NameRelevantPostFixLength = MultiDelayBlock.HoldTimeDisplayNamePostfix.Length;
		private const int NewTriggerPortIndex = 0;

		private readonly CommandManager               _undoRedoManager;
		private readonly IDesignTimeBlock             _block;
		/// <summary>
		/// Maps each trigger index read from the block to that index's state and started ports and
		/// its hold-time and value inputs. It is filled only during loading and is not updated when
		/// rows are added or removed; Dictionary.Add throws if the block lists the same index
		/// twice.
		/// </summary>
		private readonly Dictionary<int, IList<object>> _portViewModels;
		private          bool                         _isDirty;
		private          ICommand                     _addTriggerTimeCommand;
		private          ICommand                     _removeTriggerTimeCommand;
		private          ICommand                     _moveItemUpCommand;
		private          ICommand                     _moveItemDownCommand;
		private          ICommand                     _applyCommand;
		private          ICommand                     _applyAndCloseCommand;
		private          ICommand                     _closeDialogCommand;
		private readonly UniqueNameComponent          _nameComponent;

		public MultiDelayBlockConfigurationViewModel(CommandManager undoRedoManager, IDesignTimeBlock block)
		{
			_portViewModels = new Dictionary<int, IList<object>>();

			// Case-insensitive name pool, passed to every row so renames are checked against the
			// same set of names.
			_nameComponent = new UniqueNameComponent(NameBase, createNamesCaseSensitive: false, allowFreeNamesForCasing: true);

			_undoRedoManager = undoRedoManager;
			_block           = block;
			TriggerTimes     = new DeferrableObservableCollection<TriggerTimeValueViewModel>();

			FillTriggerTimesFromBlock();

			// An empty map means the block reported no trigger indices, so one default row is
			// created.
			if (_portViewModels.Count == 0)
				FillDefaultTriggerTimes();

			// Loading can mark the dialog dirty, so reset it here so a freshly opened dialog starts
			// with Apply disabled, unless a default entry was created, which Apply must write.
			IsDirty = _portViewModels.Count == 0;
		}

		public ICommand AddTriggerTimeCommand
		{
			// Each command is created once on first read and then reused, so bindings always see
			// the same instance.
			get { return _addTriggerTimeCommand ?? (_addTriggerTimeCommand = new RelayCommand(AddTriggerTime)); }
		}

		public ICommand RemoveTriggerTimeCommand
		{
			get { return _removeTriggerTimeCommand ?? (_removeTriggerTimeCommand = new RelayCommand(RemoveTriggerTime, CanRemoveTriggerTime)); }
		}

		public ICommand MoveItemUpCommand
		{
			get { return _moveItemUpCommand ?? (_moveItemUpCommand = new RelayCommand(MoveItemUp, CanMoveItemUp)); }
		}

		public ICommand MoveItemDownCommand
		{
			get { return _moveItemDownCommand ?? (_moveItemDownCommand = new RelayCommand(MoveItemDown, CanMoveItemDown)); }
		}

		public ICommand ApplyCommand
		{
			get { return _applyCommand ?? (_applyCommand = new RelayCommand(Apply, CanApply)); }
		}

		public ICommand ApplyAndCloseDialogCommand
		{
			get { return _applyAndCloseCommand ?? (_applyAndCloseCommand = new RelayCommand(ApplyAndClose)); }
		}

		public ICommand CloseDialogCommand
		{
			get { return _closeDialogCommand ?? (_closeDialogCommand = new RelayCommand(CloseDialog)); }
		}

		public ObservableCollection<TriggerTimeValueViewModel> TriggerTimes { get; }

		/// <summary>
		/// Raises a change only when the value flips; CanApply reads this flag to enable Apply.
		/// </summary>
		public bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				if (value != _isDirty)
				{
					_isDirty = value;
					OnPropertyChanged(nameof(IsDirty));
				}
			}
		}

		/// <summary>
		/// Inserts a new row directly after the clicked row, copying its duration, and splices it
		/// into the links. Example: with rows A, B and A clicked, the new row gets predecessor A
		/// and successor B, B's predecessor becomes the new row, and it is inserted at index 1. A
		/// bare "Trigger" suggestion becomes "Trigger1".
		/// </summary>
		private void AddTriggerTime(object obj)
		{
			TriggerTimeValueViewModel referenceVm = (TriggerTimeValueViewModel) obj;

			string defName    = _nameComponent.SuggestName(NameBase, allowFreeNames: true);
			string triggerName = defName.Equals(NameBase) ? NameBase + "1" : defName;
			TriggerTimeValueViewModel vm = new TriggerTimeValueViewModel(triggerName,
			                                                                              referenceVm.Duration,
			                                                                              true,
			                                                                              referenceVm,
			                                                                              referenceVm.Successor,
			                                                                              _nameComponent,
			                                                                              NewTriggerPortIndex);
			if (referenceVm.Successor != null)
				referenceVm.Successor.Predecessor = vm;

			referenceVm.Successor = vm;

			int insertPos = TriggerTimes.IndexOf(referenceVm) + 1;
			TriggerTimes.Insert(insertPos, vm);

			vm.PropertyChanged += OnTriggerTimePropertyChanged;

			IsDirty = true;
		}

		/// <summary>
		/// Unlinks the row's neighbours from each other before removing it, so the chain skips the
		/// removed row.
		/// </summary>
		private void RemoveTriggerTime(object obj)
		{
			TriggerTimeValueViewModel toRemove = (TriggerTimeValueViewModel) obj;

			if (toRemove.Predecessor != null)
				toRemove.Predecessor.Successor = toRemove.Successor;

			if (toRemove.Successor != null)
				toRemove.Successor.Predecessor = toRemove.Predecessor;

			TriggerTimes.Remove(toRemove);

			// Keeps at least one row; through the command this cannot trigger, because
			// CanRemoveTriggerTime needs more than one row.
			if (TriggerTimes.Count == 0)
				FillDefaultTriggerTimes();

			// "Trigger1" is released as the bare base name, which mirrors how AddTriggerTime and
			// FillDefaultTriggerTimes turn a bare "Trigger" suggestion into "Trigger1".
			_nameComponent.ReleaseName(toRemove.Name.Equals("Trigger1") ? NameBase : toRemove.Name);

			toRemove.PropertyChanged -= OnTriggerTimePropertyChanged;

			IsDirty = true;
		}

		private bool CanRemoveTriggerTime(object obj)
		{
			return TriggerTimes.Count > 1;
		}

		/// <summary>
		/// Reinserts the row one place earlier and then rebuilds all links instead of patching
		/// them. Example: for rows at indices 0, 1, 2, moving index 2 removes it and inserts it at
		/// 1. CanMoveItemUp ensures pos is at least 1.
		/// </summary>
		private void MoveItemUp(object obj)
		{
			TriggerTimeValueViewModel toMove = (TriggerTimeValueViewModel) obj;
			int pos = TriggerTimes.IndexOf(toMove);
			TriggerTimes.RemoveAt(pos);
			TriggerTimes.Insert(pos - 1, toMove);

			RelinkTriggerTimeViewModels();

			IsDirty = true;
		}

		private static bool CanMoveItemUp(object arg)
		{
			// A null argument yields false through the null-conditional operator.
			return ((TriggerTimeValueViewModel) arg)?.Predecessor != null;
		}

		private void MoveItemDown(object obj)
		{
			TriggerTimeValueViewModel toMove = (TriggerTimeValueViewModel) obj;
			int pos = TriggerTimes.IndexOf(toMove);
			TriggerTimes.RemoveAt(pos);
			TriggerTimes.Insert(pos + 1, toMove);

			RelinkTriggerTimeViewModels();

			IsDirty = true;
		}

		private static bool CanMoveItemDown(object arg)
		{
			return ((TriggerTimeValueViewModel) arg)?.Successor != null;
		}

		/// <summary>
		/// Clearing the flag after recording disables Apply until the next edit.
		/// </summary>
		private void Apply(object obj)
		{
			ApplyChanges();

			IsDirty = false;
		}

		private bool CanApply(object arg)
		{
			return IsDirty;
		}

		/// <summary>
		/// Records a command only when something changed, so closing an unchanged dialog adds no
		/// undo entry.
		/// </summary>
		private void ApplyAndClose(object arg)
		{
			if (IsDirty)
				ApplyChanges();

			CloseDialog(arg);
		}

		private static void CloseDialog(object arg)
		{
			// The argument must be the dialog's RibbonWindow; any other object makes the cast
			// throw.
			Window window = (RibbonWindow)arg;
			window.Close();
		}

		/// <summary>
		/// Any property change on any row counts as an edit.
		/// </summary>
		private void OnTriggerTimePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			IsDirty = true;
		}

		/// <summary>
		/// Loads in three passes: rows from the trigger indices, then values from property-backed
		/// value inputs, then each index's ports and inputs into the map passed to Apply.
		/// </summary>
		private void FillTriggerTimesFromBlock()
		{
			// Load trigger values from block.
			TriggerTimeValueViewModel prevTriggerViewModel = null;

			// The order of this index array becomes the row order.
			int[] allBlockTriggerIndices = _block.GetProperty<int[], int[]>(MultiDelayBlock.TriggerIndices).Value;
			for (int i = 0; i < allBlockTriggerIndices.Length; i++)
			{
				// Our trigger definitions are virtual (i.e. we don't have names or trigger times.
				// We read these from the associated Interchangeable inputs)
				_portViewModels.Add(allBlockTriggerIndices[i], new List<object>());

				IDesignTimeInterchangeableInput holdTimeInput = _block.FindInputByIdentifier(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(allBlockTriggerIndices[i]));
				string triggerObjectName = holdTimeInput.Displayname.Substring(0, holdTimeInput.Displayname.Length - NameRelevantPostFixLength);
				_nameComponent.RegisterNameWithoutCheck(triggerObjectName);

				// A property-backed hold time holds seconds, for example 2.5 becomes a 2.5-second
				// TimeSpan; a hold time in any other content type loads as zero.
				TimeSpan currentHoldTime = holdTimeInput.CurrentContentType == InterchangeableInputType.Property
					                           ? TimeSpan.FromSeconds(((IDesignTimeBlockProperty<double>) holdTimeInput.CurrentContent).Value)
					                           : TimeSpan.Zero;

				// Loaded rows keep their block trigger index as PortIndex; only new rows use
				// NewTriggerPortIndex. RelativeTriggerTimeIsEditable is true only when the
				// hold-time input's content is a port.
				TriggerTimeValueViewModel newTriggerViewModel =
					new TriggerTimeValueViewModel(triggerObjectName,
					                              currentHoldTime,
					                              true,
					                              null,
					                              null,
					                              _nameComponent,
					                              allBlockTriggerIndices[i])
						{ RelativeTriggerTimeIsEditable = holdTimeInput.CurrentContentType == InterchangeableInputType.Port };

				TriggerTimes.Add(newTriggerViewModel);

				// Now link our trigger views
				if (prevTriggerViewModel != null)
				{
					prevTriggerViewModel.Successor = newTriggerViewModel;
					newTriggerViewModel.Predecessor = prevTriggerViewModel;
				}

				prevTriggerViewModel = newTriggerViewModel;

				newTriggerViewModel.PropertyChanged += OnTriggerTimePropertyChanged;

				// Now determine the current trigger status
				IDesignTimeBlockProperty triggerStatusProperty = _block.FindPropertyByIdentifier(MultiDelayBlock.CreateStartedEnabledPropertyDescriptorIdentifier(allBlockTriggerIndices[i]));
				// Without a start-enabled property, the row keeps the Trigger value its
				// constructor set.
				if (triggerStatusProperty != null)
				{
					newTriggerViewModel.Trigger = ((IDesignTimeBlockProperty<bool>) triggerStatusProperty).Value;
				}
			}

			for (int i = 0; i < _block.InterchangeableInputs.Count; i++)
			{
				IDesignTimeInterchangeableInput input = _block.InterchangeableInputs[i];

				// The prefix match ignores case, and only inputs whose content is a property are
				// read.
				if (input.Identifier.StartsWith(MultiDelayBlock.InputValueIndexPrefix, StringComparison.InvariantCultureIgnoreCase) &&
				    input.CurrentContentType == InterchangeableInputType.Property)
				{
					// The text after the prefix must be an integer, or int.Parse throws. For
					// example, the prefix followed by "3" selects the row whose PortIndex is 3.
					int portIndex = int.Parse(input.Identifier.Substring(MultiDelayBlock.InputValueIndexPrefix.Length));
					for (int j = 0; j < TriggerTimes.Count; j++)
					{
						if (TriggerTimes[j].PortIndex == portIndex)
						{
							IDesignTimeBlockProperty port = (IDesignTimeBlockProperty) input.CurrentContent;
							// Always true here, because the enclosing condition already required
							// property content.
							TriggerTimes[j].ValueIsEditable = input.CurrentContentType == InterchangeableInputType.Property;
							TriggerTimes[j].ValueType = port.Value.GetType();
							TriggerTimes[j].Value     = port.Value.ToString();
							// Done with this trigger time VM, search for next one.
							break;
						}
					}
				}
			}

			// Identifiers are compared exactly here, unlike the case-insensitive prefix match
			// above.
			foreach (var triggerBlockPortList in _portViewModels)
			{
				for (int i = 0; i < _block.Ports.Count; i++)
				{
					if (_block.Ports[i].Identifier.Equals(MultiDelayBlock.CreateStatePortDescriptorIdentifier(triggerBlockPortList.Key)) ||
						_block.Ports[i].Identifier.Equals(MultiDelayBlock.CreateStartedPortDescriptorIdentifier(triggerBlockPortList.Key)))
					{
						triggerBlockPortList.Value.Add(_block.Ports[i]);
					}
				}

				for (int i = 0; i < _block.InterchangeableInputs.Count; i++)
				{
					if (_block.InterchangeableInputs[i].Identifier.Equals(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(triggerBlockPortList.Key)) ||
						_block.InterchangeableInputs[i].Identifier.Equals(MultiDelayBlock.CreateValueInputDescriptorIdentifier(triggerBlockPortList.Key)))
					{
						triggerBlockPortList.Value.Add(_block.InterchangeableInputs[i]);
					}
				}
			}
		}

		/// <summary>
		/// Clears every link first and then chains neighbours, so the first row has no predecessor
		/// and the last has no successor, which the move CanExecute checks rely on.
		/// </summary>
		private void RelinkTriggerTimeViewModels()
		{
			for (int i = 0; i < TriggerTimes.Count; i++)
			{
				TriggerTimes[i].Predecessor = null;
				TriggerTimes[i].Successor   = null;
			}

			for (int i = 0; i < TriggerTimes.Count - 1; i++)
			{
				TriggerTimes[i].Successor     = TriggerTimes[i + 1];
				TriggerTimes[i + 1].Predecessor = TriggerTimes[i];
			}
		}

		private void ApplyChanges()
		{
			// Passes the live row collection and port map into the command, so undo and redo of
			// this configuration go through the shared command manager.
			_undoRedoManager.RecordCommand(new ConfigureMultiDelayBlockCommand(_block.Owner, _block.Id, TriggerTimes, _portViewModels, A.RibbonTabSwitcher.FocusWorkflowDesigner));
		}

		/// <summary>
		/// Creates a single 10-second row named from the pool, normally "Trigger1", only when the
		/// list is empty. It marks the dialog dirty so that Apply writes the new row.
		/// </summary>
		private void FillDefaultTriggerTimes()
		{
			if (TriggerTimes.Count == 0)
			{
				string defName     = _nameComponent.SuggestName(NameBase, allowFreeNames: true);
				string triggerName = defName.Equals(NameBase) ? NameBase + "1" : defName;
				TriggerTimeValueViewModel vm = new TriggerTimeValueViewModel(triggerName,
				                                                                              new TimeSpan(0, 0, 10),
				                                                                              true,
				                                                                              null,
				                                                                              null,
				                                                                              _nameComponent,
				                                                                              NewTriggerPortIndex);
				TriggerTimes.Add(vm);
				IsDirty = true;

				vm.PropertyChanged += OnTriggerTimePropertyChanged;
			}
		}
	}
}
