/*
 * Turns a switch-case design-time block into an editable list of entries, tracks whether any entry
 * reports a duplicate expression, and writes the edited list back as an undoable command. The
 * constructor reads the block's expression-to-port map and then its ignored cases.
 * Collection-change handling gives each entry a link to the shared collection and subscribes to
 * its property changes. Those subscriptions keep HasErrors in step with the entries.
 * UpdateDesignTime merges duplicate expressions and splits the entries into port tuples and
 * ignored expressions, and Destroy undoes the wiring.
 */
using Sympholight.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Extensions;
using SympholightCore.Workflow.Blocks.Misc.Model;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// This class represents a lookup table for the switch-case block. Therefore the different GUI backends are
    /// connected here and some initial layout validation happens in here. This class uses several types of
    /// <see cref="SwitchCaseVMEntry"/> objects. Due to the large amount of parameters, constructors are used.
    /// <para />
    /// Note: ReSharper highlights the methods as unused. They are used indirectly.
    /// </summary>
    public class SwitchCaseViewModel : AbstractModelBase
    {
        private readonly SwitchCaseDesignTimeBlock _block;
        private readonly CommandManager.FocusDelegate _focus;
        private readonly CommandManager _undoRedoManager;
        private readonly IDesignTimeWorkflowModel _workflowModel;
        private bool _hasErrors;
        private readonly ObservableCollection<SwitchCaseVMEntry> _lookupTableEntries;

        public SwitchCaseViewModel(SwitchCaseDesignTimeBlock block, CommandManager.FocusDelegate focus, CommandManager undoRedoManager,
                         IDesignTimeWorkflowModel workflowModel)
        {
            _block = block;
            _focus = focus;
            _undoRedoManager = undoRedoManager;
            _workflowModel = workflowModel;

            // The handler is attached before any entry is added, so the entries added below go
            // through the Add branch and get their Parent link and HasError subscription.
            _lookupTableEntries = new ObservableCollection<SwitchCaseVMEntry>();
            LookupTableEntries.CollectionChanged += LookupTableEntries_CollectionChanged;
            var lookupTableEntries = new List<SwitchCaseVMEntry>();
            // Each key pairs an expression with one output type. The same expression can appear
            // under two keys, because UpdateDesignTime stores an entry with both ports as two
            // tuples.
            foreach (var entry in _block.ExpressionToPortMap.Keys)
            {
                var hasEventOutputPort = entry.Item2 == SwitchCaseOutputTypes.EventOut ||
                                         entry.Item2 == SwitchCaseOutputTypes.Both;
                var hasBoolOutputPort = entry.Item2 == SwitchCaseOutputTypes.BoolOut ||
                                        entry.Item2 == SwitchCaseOutputTypes.Both;

                lookupTableEntries.Add(new SwitchCaseVMEntry(LookupTableEntries, entry.Item1, hasEventOutputPort, hasBoolOutputPort));
            }
            // Merging rebuilds single rows from split keys. For example, keys ("A", EventOut) and
            // ("A", BoolOut) produce two entries, and ValidateConflicts keeps the first one with
            // both port flags set.
            LookupTableEntries.AddRange(ValidateConflicts(lookupTableEntries));
            // Ignored cases get no ports and skip ValidateConflicts. An ignored expression equal
            // to a mapped one therefore stays a separate row. The entry constructor assigns the
            // expression field directly, so no duplicate check runs when these rows are built.
            for (var i = 0; i < _block.IgnoredCasesList.Count; i++)
            {
                LookupTableEntries.Add(new SwitchCaseVMEntry(LookupTableEntries, _block.IgnoredCasesList[i], false, false));
            }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            // Notification is raised on every assignment, even when the value does not change.
            private set
            {
                _hasErrors = value;
                OnPropertyChanged(nameof(HasErrors));
            }
        }

        public ObservableCollection<SwitchCaseVMEntry> LookupTableEntries => _lookupTableEntries;

        /// <summary>
        /// Entries with an empty expression are dropped here, and duplicates collapse into their
        /// first occurrence.
        /// </summary>
        public void UpdateDesignTime()
        {
            //When saving, we duplicate the expressions as requested and output all conditions.
            var validEntries = ValidateConflicts(LookupTableEntries);
            var expressionList = new List<Tuple<string, SwitchCaseOutputTypes>>();
            var ignoredExpressions = new List<string>();
            foreach (var entry in validEntries)
            {
                // The two port flags map onto one output type. An entry with neither flag keeps
                // None.
                var entryType = SwitchCaseOutputTypes.None;
                if (entry.HasEventOutputPort && entry.HasBoolOutputPort)
                {
                    entryType = SwitchCaseOutputTypes.Both;
                }
                else if (entry.HasEventOutputPort)
                {
                    entryType = SwitchCaseOutputTypes.EventOut;
                }
                else if (entry.HasBoolOutputPort)
                {
                    entryType = SwitchCaseOutputTypes.BoolOut;
                }

                // An entry with no ports is still saved, but as an ignored expression, so it
                // reappears as a port-less row when the view model is rebuilt.
                if (entryType == SwitchCaseOutputTypes.None)
                {
                    ignoredExpressions.Add(entry.MatchExpression);
                    continue;
                }

                // Both is stored as two tuples with the same expression, one per output type,
                // which is the form the constructor merges back into one row.
                if (entryType == SwitchCaseOutputTypes.Both)
                {
                    expressionList.Add(new Tuple<string, SwitchCaseOutputTypes>(entry.MatchExpression, SwitchCaseOutputTypes.EventOut));
                    expressionList.Add(new Tuple<string, SwitchCaseOutputTypes>(entry.MatchExpression, SwitchCaseOutputTypes.BoolOut));
                    continue;
                }

                expressionList.Add(new Tuple<string, SwitchCaseOutputTypes>(entry.MatchExpression, entryType));
            }

            // Both lists go into one command recorded by the undo/redo manager, so the whole table
            // edit is a single step.
            _undoRedoManager.RecordCommand(new SetSwitchCasePortsCommand(_workflowModel, _block.Id, _focus,
                                                                            expressionList, ignoredExpressions));
        }

        /// <summary>
        /// Clearing Parent means that later MatchExpression edits on these entries no longer
        /// recheck or update the other rows.
        /// </summary>
        public void Destroy()
        {
            LookupTableEntries.CollectionChanged -= LookupTableEntries_CollectionChanged;
            foreach (var entry in LookupTableEntries)
            {
                entry.PropertyChanged -= LookupTableEntries_PropertyChanged;
                entry.Parent = null;
            }
        }

        private void LookupTableEntries_CollectionChanged(object source, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                // This branch does not recompute HasErrors.
                case NotifyCollectionChangedAction.Add:
                    foreach (SwitchCaseVMEntry newEntry in args.NewItems)
                    {
                        newEntry.Parent = LookupTableEntries;
                        newEntry.PropertyChanged += LookupTableEntries_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                // Remove carries only OldItems and Add-like actions carry NewItems, so each list
                // is null-checked. For Move, the same entry appears in both lists and is detached
                // and then reattached.
                case NotifyCollectionChangedAction.Reset:
                    if (args.OldItems != null)
                    {
                        foreach (SwitchCaseVMEntry old in args.OldItems)
                        {
                            old.Parent = null;
                            old.PropertyChanged -= LookupTableEntries_PropertyChanged;
                        }
                    }
                    if (args.NewItems != null)
                    {
                        foreach (SwitchCaseVMEntry newEntry in args.NewItems)
                        {
                            newEntry.Parent = LookupTableEntries;
                            newEntry.PropertyChanged += LookupTableEntries_PropertyChanged;
                        }
                    }
                    // A removed entry may have been the only one with HasError set, so the
                    // aggregate is recomputed from the remaining rows.
                    HasErrors = LookupTableEntries.Any(entry => entry.HasError);
                    break;
            }

        }
        private void LookupTableEntries_PropertyChanged(object source, PropertyChangedEventArgs args)
        {
            // Other property changes, such as MatchExpression, are ignored here. An expression
            // edit reaches this handler through the HasError change that the entry raises itself.
            if (args.PropertyName == nameof(SwitchCaseVMEntry.HasError))
            {
                HasErrors = LookupTableEntries.Any(entry => entry.HasError);
            }
        }

        /// <summary>
        /// Returns the first entry for each distinct non-empty expression, in input order, after
        /// ORing in the port flags of its later duplicates. The surviving entries are modified in
        /// place. For example, A(event), B(bool), A(bool) yields A(event, bool), B(bool).
        /// </summary>
        private static ICollection<SwitchCaseVMEntry> ValidateConflicts(IEnumerable<SwitchCaseVMEntry> entries)
        {
            var validEntries = new List<SwitchCaseVMEntry>();
            //We store all conflicts in the following dictionary, key is the expression and values are all other entries
            //with the same expression
            var conflictingEntries = new Dictionary<string, List<SwitchCaseVMEntry>>();
            //For each entry ...
            foreach (var conflictEntry in entries)
            {
                //... with a filled expression
                if (string.IsNullOrEmpty(conflictEntry?.MatchExpression))
                {
                    //nothing to validate
                    continue;
                }
                //Search for the first occurrence in the validated list
                var firstOccurrence = validEntries.Exists(entry => string.CompareOrdinal(conflictEntry.MatchExpression, entry.MatchExpression) == 0);
                //When there is no occurrence ...
                if (!firstOccurrence)
                {
                    //... add it
                    validEntries.Add(conflictEntry);
                    continue;
                }
                //Otherwise the entry is registered as conflicting
                List<SwitchCaseVMEntry> conflictList;
                // Later duplicates are grouped by their exact expression. This dictionary uses
                // default string equality, while the search above uses ordinal comparison.
                if (!conflictingEntries.TryGetValue(conflictEntry.MatchExpression, out conflictList))
                {
                    conflictList = new List<SwitchCaseVMEntry>();
                    conflictingEntries.Add(conflictEntry.MatchExpression, conflictList);
                }
                conflictList.Add(conflictEntry);
            }

            //For each conflicting group ...
            foreach (var conflictGroup in conflictingEntries)
            {
                //... search the first occurrence in the validations list ...
                var firstOccurrence = validEntries.Find(entry => string.CompareOrdinal(conflictGroup.Key, entry.MatchExpression) == 0);

                //... If there is none ... (should never happen and is only a failsafe)
                if (firstOccurrence == null)
                {
                    // Every grouped expression was found in validEntries before the entry was
                    // grouped, so this lookup succeeds in practice.
                    continue;
                }
                //... otherwise, apply all non set entries to the first occurrences maintaining their values
                foreach (var conflictingEntry in conflictGroup.Value)
                {
                    // OR merging means a port enabled on any duplicate stays enabled on the
                    // surviving entry. A duplicate can never turn a port off.
                    firstOccurrence.HasBoolOutputPort |= conflictingEntry.HasBoolOutputPort;
                    firstOccurrence.HasEventOutputPort |= conflictingEntry.HasEventOutputPort;
                }
            }

            return validEntries;
        }
    }
}
