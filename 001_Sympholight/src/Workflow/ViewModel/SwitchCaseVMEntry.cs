using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// This class contains the GUI backend relevant information about a single switch-case entry. It partially mirrors
    /// the same data from the SwitchCaseDesignTimeBlock. It is separated due to the requirement to know about
    /// multiple entries in the SwitchCaseVMEntry(result of conflicts) and the requirement to have two-way data
    /// binding to its properties.
    /// <para />
    /// Note: Visual Studio Highlights the methods as unused. They are used indirectly.
    /// </summary>
    public class SwitchCaseVMEntry : IDataErrorInfo, INotifyPropertyChanged
    {
        private string _matchExpression;
        private bool _hasError;
        private bool _hasEventOutputPort;
        private bool _hasBoolOutputPort;
        private ICollection<SwitchCaseVMEntry> _parent;

        public SwitchCaseVMEntry()
        {
        }

        public SwitchCaseVMEntry(ICollection<SwitchCaseVMEntry> parentCollection, string expression, bool hasEventOutputPort,
                                 bool hasBoolOutputPort)
        {
            // Parent is set before the port flags so the entry belongs to its collection first;
            // the constructor writes the expression field directly, so HasError is not evaluated
            // here and starts false.
            Parent = parentCollection;
            _matchExpression = expression;
            HasBoolOutputPort = hasBoolOutputPort;
            HasEventOutputPort = hasEventOutputPort;
        }

        public string MatchExpression
        {
            get { return _matchExpression; }
            set
            {
                if (_matchExpression != value)
                {
                    _matchExpression = value;
                    // This entry's flag and the flags of all entries in the parent collection are
                    // recomputed, since entries that held the same old or new expression may change state.
                    HasError = ContainsDuplicate();
                    if (Parent != null)
                    {
                        foreach (var entry in Parent)
                        {
                            entry.HasError = entry.ContainsDuplicate();
                        }
                    }

                    OnPropertyChanged(nameof(MatchExpression));
                }
            }
        }

        public bool HasError
        {
            get { return _hasError; }
            private set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    OnPropertyChanged(nameof(HasError));
                }
            }
        }

        public bool HasEventOutputPort
        {
            get { return _hasEventOutputPort; }
            // Port flags raise no change notification, so bindings do not see updates made in
            // code, such as the merge of duplicate outputs.
            set { _hasEventOutputPort = value; }
        }

        public bool HasBoolOutputPort
        {
            get { return _hasBoolOutputPort; }
            set { _hasBoolOutputPort = value; }
        }

        public string this[string columnName]
        {
            get
            {
                //No validation required in here
                return HasError ? "This expression conflicts with another expression. Please change the expression." : null;
            }
        }

        public string Error => null;

        internal ICollection<SwitchCaseVMEntry> Parent
        {
            private get { return _parent; }
            set { _parent = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only a later duplicate is flagged: the first entry in collection order with the same
        /// expression counts as the original and never reports an error. An empty or null
        /// expression never conflicts, and with no Parent there is nothing to compare against.
        /// </summary>
        private bool ContainsDuplicate()
        {
            var firstOccurrence = Parent?.FirstOrDefault(IsConflict);

            return !string.IsNullOrEmpty(MatchExpression) && firstOccurrence != null && firstOccurrence != this;
        }

        private bool IsConflict(SwitchCaseVMEntry entry)
        {
            // Ordinal comparison, so expressions that differ only in case or culture-specific form
            // are treated as distinct.
            return string.CompareOrdinal(entry.MatchExpression, MatchExpression) == 0;
        }
    }
}
