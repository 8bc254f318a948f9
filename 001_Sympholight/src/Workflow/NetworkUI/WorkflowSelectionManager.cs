using System.Collections.Generic;
using Torverex.Base.Collections;
using SympholightCore.Workflow.Model;
using A;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Holds the selected blocks, connections and signal flags. A large enough update to one kind
    /// clears the other two, so only one kind is selected at a time.
    /// </summary>
    public sealed class WorkflowSelectionManager
    {
        private readonly ObservableRangeCollection<IDesignTimeBlock> selectedBlocks;
        private readonly ObservableRangeCollection<IDesignTimeConnection> selectedConnections;
        private readonly ObservableRangeCollection<ViewModel.SignalFlagViewModel> selectedSignalFlags;

        public WorkflowSelectionManager()
        {
            DoFocus = OF.IQ(17514) != 0;
            selectedBlocks = new ObservableRangeCollection<IDesignTimeBlock>();
            selectedConnections = new ObservableRangeCollection<IDesignTimeConnection>();
            selectedSignalFlags = new ObservableRangeCollection<ViewModel.SignalFlagViewModel>();
        }

        public bool DoFocus;

        /// <summary>
        /// Exposed as ObservableCollection so bindings see changes. Editing it directly skips the
        /// rule that clears the other kinds.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IDesignTimeBlock> Selection
        {
            get
            {
                return selectedBlocks;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IDesignTimeConnection> SelectionConnections
        {
            get
            {
                return selectedConnections;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ViewModel.SignalFlagViewModel> SelectionSignalFlags
        {
            get
            {
                return selectedSignalFlags;
            }
        }

        /// <summary>
        /// Empties all three selections in turn through the same update methods.
        /// </summary>
        public void Clear()
        {
            UpdateSelection(new List<IDesignTimeBlock>());
            UpdateSelectionConnection(new List<IDesignTimeConnection>());
            UpdateSelectionSignalFlags(new List<ViewModel.SignalFlagViewModel>());
        }

        public void UpdateSelection(IList<IDesignTimeBlock> newSelectionList)
        {
            // The other kinds are cleared only when the new list's count exceeds the OF.IQ
            // threshold, and before the blocks are replaced. A null list throws here.
            if (newSelectionList.Count > OF.IQ(17478))
            {
                // This guard skips ReplaceRange, and so its change notification, when the count
                // does not exceed the threshold.
                if (selectedConnections.Count > OF.IQ(17482))
                {
                    selectedConnections.ReplaceRange(new List<IDesignTimeConnection>());
                }
                if (selectedSignalFlags.Count > OF.IQ(17486))
                {
                    selectedSignalFlags.ReplaceRange(new List<ViewModel.SignalFlagViewModel>());
                }
            }
            selectedBlocks.ReplaceRange(newSelectionList);
        }

        /// <summary>
        /// Same rule as UpdateSelection, with connections as the kind being set.
        /// </summary>
        public void UpdateSelectionConnection(IList<IDesignTimeConnection> newSelectionList)
        {
            if (newSelectionList.Count > OF.IQ(17490))
            {
                if (selectedBlocks.Count > OF.IQ(17494))
                {
                    selectedBlocks.ReplaceRange(new List<IDesignTimeBlock>());
                }
                if (selectedSignalFlags.Count > OF.IQ(17498))
                {
                    selectedSignalFlags.ReplaceRange(new List<ViewModel.SignalFlagViewModel>());
                }
            }
            selectedConnections.ReplaceRange(newSelectionList);
        }

        /// <summary>
        /// Same rule as UpdateSelection, with signal flags as the kind being set.
        /// </summary>
        public void UpdateSelectionSignalFlags(IList<ViewModel.SignalFlagViewModel> newSelectionList)
        {
            if (newSelectionList.Count > OF.IQ(17502))
            {
                if (selectedBlocks.Count > OF.IQ(17506))
                {
                    selectedBlocks.ReplaceRange(new List<IDesignTimeBlock>());
                }
                if (selectedConnections.Count > OF.IQ(17510))
                {
                    selectedConnections.ReplaceRange(new List<IDesignTimeConnection>());
                }
            }
            selectedSignalFlags.ReplaceRange(newSelectionList);
        }
    }
}
