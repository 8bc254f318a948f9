/*
 * Backs an RDM device browser screen with a two-level category picker, a search box and on/off
 * filters for device status, patch status and active state. It reports user actions to subscribers
 * through internal events rather than filtering anything itself. The first list holds fixed
 * category names, and choosing one fills the second list with values fetched from the attached
 * RdmTreeGridViewModel. Choosing a value raises ListItemSelected with the category and value. Each
 * filter toggle writes into a mutable dictionary and raises FilterViewChanged with read-only
 * wrappers of all three dictionaries. Filters must be built before any Show property is read or
 * written, which the constructor's call order ensures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Torverex.Devices.Rdm.Enum;
using Sympholight.Common.Commands;
using FilterViewEventArgs = Sympholight.Rdm.UpdatedRdmInfoFilterStatusEventArgs;
using SearchEventArgs = Sympholight.Rdm.UpdatedRdmInfoFilterEventArgs;
using SelectListItemEventArgs = Sympholight.Rdm.UpdatedUIDInfoEventArgs;
using Sympholight.Rdm.Enum;

// ReSharper disable ExplicitCallerInfoArgument

namespace Sympholight.Rdm.ViewModel
{
    public class RdmDevicesViewModel : ViewModelBase
    {
        #region Static fields

        private static string staticText;

        #endregion

        #region Variables

        /// <summary>
        /// Bound category list; the instance is never replaced, only cleared and refilled by the
        /// EntriesList1 setter, so a view bound to it keeps the same collection.
        /// </summary>
        private readonly ObservableCollection<object> entriesList1 = new ObservableCollection<object>();

        /// <summary>
        /// Values for the chosen category, refilled through the EntriesList2 setter whenever the
        /// first selection changes.
        /// </summary>
        private readonly ObservableCollection<object> entriesList2 = new ObservableCollection<object>();
        /// <summary>
        /// First entry of the category list, meaning no category; selecting it empties the second
        /// list and raises ListItemSelected with this value and an empty string.
        /// </summary>
        public readonly string DefaultCategory = "-";
        private string searchText;

        private ICommand searchBoxCancelClickedCommand;

        private ICommand item1SelectionChangedCommand;

        private ICommand item2SelectionChangedCommand;

        private ICommand collapseAllClickedCommand;

        private ICommand expandAllClickedCommand;

        /// <summary>
        /// Mutable filter state; the Show properties read and write these, and the read-only fields
        /// below wrap them for event subscribers.
        /// </summary>
        private Dictionary<RdmFilterStatusType, bool> statusFilter;

        private Dictionary<RdmFilterPatchStatusType, bool> patchStatusFilter;

        private Dictionary<RdmFilterActiveStatusType, bool> activeStatusFilter;

        /// <summary>
        /// Created once in InitializeFilters and passed in every FilterViewChanged event, so
        /// subscribers get a view they cannot change.
        /// </summary>
        private ReadOnlyDictionary<RdmFilterStatusType, bool> readOnlyStatusFilter;

        private ReadOnlyDictionary<RdmFilterPatchStatusType, bool> readOnlyPatchStatusFilter;

        private ReadOnlyDictionary<RdmFilterActiveStatusType, bool> readOnlyActiveStatusFilter;

        private RdmTreeGridViewModel rdmTreeGridViewModel;

        private int selectedListIndex1;

        private int selectedListIndex2;

        private object selectedListItem1;

        private object selectedListItem2;

        #endregion

        #region Constructors

        public RdmDevicesViewModel()
        {
            // Must run first: ApplyDefaultFilters goes through the Show setters, which index these
            // dictionaries and would throw if they were null.
            InitializeFilters();
            // All values are already true from InitializeFilters, so each setter sees no change
            // and raises no FilterViewChanged during construction.
            ApplyDefaultFilters();
            // Runs after the filters so it does not depend on them; assigning EntriesList1 here
            // raises PropertyChanged before any view is likely bound.
            InitializeCategories();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Source of the category values; cases 1 to 5 of OnItem1SelectionChanged dereference it,
        /// so it must be assigned before the user picks one of those categories.
        /// </summary>
        public RdmTreeGridViewModel RdmTreeGridViewModel
        {
            get
            {
                return rdmTreeGridViewModel;
            }

            set
            {
                rdmTreeGridViewModel = value;
            }
        }

        /// <summary>
        /// Bound from the view; the setter raises no PropertyChanged, so a value set from code is
        /// not pushed back to the view.
        /// </summary>
        public int SelectedListIndex1
        {
            get
            {
                return selectedListIndex1;
            }

            set
            {
                selectedListIndex1 = value;
            }
        }

        public int SelectedListIndex2
        {
            get
            {
                return selectedListIndex2;
            }

            set
            {
                selectedListIndex2 = value;
            }
        }

        /// <summary>
        /// Read as a string by OnItem2SelectionChanged to name the category sent with
        /// ListItemSelected.
        /// </summary>
        public object SelectedListItem1
        {
            get
            {
                return selectedListItem1;
            }

            set
            {
                selectedListItem1 = value;
            }
        }

        public object SelectedListItem2
        {
            get
            {
                return selectedListItem2;
            }

            set
            {
                selectedListItem2 = value;
            }
        }

        public ICommand SearchBoxCancelClickedCommand
        {
            get
            {
                return searchBoxCancelClickedCommand ?? (searchBoxCancelClickedCommand = new RelayCommand(ClearSearch));
            }
        }

        public ICommand CollapseAllClickedCommand
        {
            get
            {
                return collapseAllClickedCommand ?? (collapseAllClickedCommand = new RelayCommand(CollapseAll));
            }
        }

        public ICommand ExpandAllClickedCommand
        {
            get
            {
                return expandAllClickedCommand ?? (expandAllClickedCommand = new RelayCommand(ExpandAll));
            }
        }

        public ICommand Item1SelectionChangedCommand
        {
            get
            {
                return item1SelectionChangedCommand ?? (item1SelectionChangedCommand = new RelayCommand(OnItem1SelectionChanged));
            }
        }

        public ICommand Item2SelectionChangedCommand
        {
            get
            {
                return item2SelectionChangedCommand ?? (item2SelectionChangedCommand = new RelayCommand(OnItem2SelectionChanged));
            }
        }

        public ObservableCollection<object> EntriesList1
        {
            get
            {
                return entriesList1;
            }

            // Copies the items into the existing collection instead of swapping the reference, so
            // bindings and CollectionChanged subscribers stay attached; a null value just leaves
            // the list empty.
            set
            {
                // The value must be a different collection from this one, because clearing first
                // would empty it before the copy loop reads it.
                entriesList1.Clear();
                if (value != null)
                {
                    foreach (var entry in value)
                    {
                        entriesList1.Add(entry);
                    }
                }

                // Raised after the copy even though the reference is unchanged.
                OnPropertyChanged(nameof(EntriesList1));
            }
        }

        public ObservableCollection<object> EntriesList2
        {
            get
            {
                return entriesList2;
            }

            set
            {
                entriesList2.Clear();
                if (value != null)
                {
                    foreach (var entry in value)
                    {
                        entriesList2.Add(entry);
                    }
                }

                OnPropertyChanged(nameof(EntriesList2));
            }
        }

        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                searchText = value;
                // Only non-empty text raises SearchRequested; clearing via ClearSearch sets an
                // empty string and raises only PropertyChanged. A null value is not equal to
                // string.Empty, so it does raise SearchRequested with null.
                if (searchText != string.Empty)
                {
                    OnSearchRequested(this, new SearchEventArgs(searchText));
                }

                OnPropertyChanged(nameof(SearchText));
            }
        }

        public bool ShowActive
        {
            get
            {
                return activeStatusFilter[RdmFilterActiveStatusType.Active];
            }

            set
            {
                // The comparison skips the event when the value is unchanged, so repeated writes
                // of the same value from a binding do not trigger refiltering.
                if (ShowActive != value)
                {
                    activeStatusFilter[RdmFilterActiveStatusType.Active] = value;
                    // Sends all three filter sets together, not just the one that changed, so a
                    // subscriber can rebuild its whole filter from a single event.
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowInactive
        {
            get
            {
                return activeStatusFilter[RdmFilterActiveStatusType.Inactive];
            }

            set
            {
                if (ShowInactive != value)
                {
                    activeStatusFilter[RdmFilterActiveStatusType.Inactive] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowPatched
        {
            get
            {
                return patchStatusFilter[RdmFilterPatchStatusType.ShowPatched];
            }

            set
            {
                if (ShowPatched != value)
                {
                    patchStatusFilter[RdmFilterPatchStatusType.ShowPatched] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowUnpatched
        {
            get
            {
                return patchStatusFilter[RdmFilterPatchStatusType.ShowUnpatched];
            }

            set
            {
                if (ShowUnpatched != value)
                {
                    patchStatusFilter[RdmFilterPatchStatusType.ShowUnpatched] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowError
        {
            get
            {
                return statusFilter[RdmFilterStatusType.ShowError];
            }

            set
            {
                if (ShowError != value)
                {
                    statusFilter[RdmFilterStatusType.ShowError] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowWarning
        {
            get
            {
                return statusFilter[RdmFilterStatusType.ShowWarning];
            }

            set
            {
                if (ShowWarning != value)
                {
                    statusFilter[RdmFilterStatusType.ShowWarning] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        public bool ShowOk
        {
            get
            {
                return statusFilter[RdmFilterStatusType.ShowOk];
            }

            set
            {
                if (ShowOk != value)
                {
                    statusFilter[RdmFilterStatusType.ShowOk] = value;
                    OnFilterViewChanged(this, new FilterViewEventArgs(readOnlyStatusFilter, readOnlyPatchStatusFilter, readOnlyActiveStatusFilter));
                }
            }
        }

        #endregion

        #region RaisePropertyChangedEvents Events

        /// <summary>
        /// Raised by every Show setter on a real change.
        /// </summary>
        internal event EventHandler<FilterViewEventArgs> FilterViewChanged;

        internal event EventHandler<SearchEventArgs> SearchRequested;

        // ReSharper disable once EventNeverSubscribedTo.Global
        internal event EventHandler<SelectListItemEventArgs> ListItemSelected;

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once EventNeverSubscribedTo.Global
        internal event EventHandler ExpandAllRequested;

        // ReSharper disable once EventNeverSubscribedTo.Global
        internal event EventHandler CollapseAllRequested;

        #endregion

        #region Raising RaisePropertyChangedEvents Methods

        internal virtual void OnFilterViewChanged(object sender, FilterViewEventArgs e)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = FilterViewChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        internal virtual void OnSearchRequested(object sender, SearchEventArgs e)
        {
            var handler = SearchRequested;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // ReSharper disable once UnusedMemberInSuper.Global
        internal virtual void OnListItemSelected(object sender, SelectListItemEventArgs e)
        {
            var handler = ListItemSelected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        internal virtual void OnExpandAllRequested(object sender, EventArgs e)
        {
            var handler = ExpandAllRequested;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        internal virtual void OnCollapseAllRequested(object sender, EventArgs e)
        {
            var handler = CollapseAllRequested;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region Private Methods

        private void InitializeCategories()
        {
            // The order of these entries fixes the index values switched on in
            // OnItem1SelectionChanged: 0 is DefaultCategory, 1 Manufacturer, 2 software version, 3
            // DMX512 start address, 4 model description, 5 power state, 6 merge mode.
            EntriesList1 = new ObservableCollection<object>
                               {
                                   DefaultCategory, Strings.Manufacturer, Strings.SoftwareVersion,
                                   Strings.Dmx512StartAddress, Strings.DeviceModelDescription, Strings.PowerState,
                                   Strings.MergeMode
                               };
        }

        private void InitializeFilters()
        {
            // Every filter starts enabled, so nothing is hidden until the user clears a toggle.
            // Each key read by a Show property is added here, so the getters never miss a key.
            statusFilter = new Dictionary<RdmFilterStatusType, bool>
                      {
                          { RdmFilterStatusType.ShowError, true },
                          { RdmFilterStatusType.ShowWarning, true },
                          { RdmFilterStatusType.ShowOk, true }
                      };
            patchStatusFilter = new Dictionary<RdmFilterPatchStatusType, bool>
                      { { RdmFilterPatchStatusType.ShowPatched, true }, { RdmFilterPatchStatusType.ShowUnpatched, true } };
            activeStatusFilter = new Dictionary<RdmFilterActiveStatusType, bool>
                      {
                          { RdmFilterActiveStatusType.Active, true },
                          { RdmFilterActiveStatusType.Inactive, true }
                      };
            // These wrap the dictionaries built just above; they must be rebuilt if those
            // dictionaries are ever replaced.
            readOnlyStatusFilter = new ReadOnlyDictionary<RdmFilterStatusType, bool>(statusFilter);
            readOnlyPatchStatusFilter = new ReadOnlyDictionary<RdmFilterPatchStatusType, bool>(patchStatusFilter);
            readOnlyActiveStatusFilter = new ReadOnlyDictionary<RdmFilterActiveStatusType, bool>(activeStatusFilter);
        }

        /// <summary>
        /// Sets five of the seven toggles; ShowActive and ShowInactive keep the true values from
        /// InitializeFilters.
        /// </summary>
        private void ApplyDefaultFilters()
        {
            ShowError = true;
            ShowWarning = true;
            ShowOk = true;
            ShowPatched = true;
            ShowUnpatched = true;
        }

        #endregion

        #region Command Methods

        private void ClearSearch(object parameter)
        {
            // Goes through the SearchText setter, so the view's text box is updated via
            // PropertyChanged.
            SearchText = string.Empty;
        }

        private void CollapseAll(object parameter)
        {
            // Subscribers receive null instead of EventArgs.Empty and must not read from the
            // argument.
            OnCollapseAllRequested(this, null);
        }

        private void ExpandAll(object parameter)
        {
            OnExpandAllRequested(this, null);
        }

        /// <summary>
        /// Chooses the source list by position in EntriesList1, not by the selected text. Index 6
        /// and -1 (no selection) match no case, so the second list keeps its previous entries.
        /// </summary>
        private void OnItem1SelectionChanged(object parameter)
        {
            switch (SelectedListIndex1)
            {
                // For example, with DefaultCategory selected at index 0, the second list becomes
                // empty and ListItemSelected carries "-" with an empty value so subscribers can
                // clear their category filter.
                case 0:
                    EntriesList2 = new ObservableCollection<object>();
                    OnListItemSelected(this, new SelectListItemEventArgs(DefaultCategory, string.Empty));
                    break;
                // Cases 1 to 5 replace the value list but raise no event; ListItemSelected follows
                // only once the user picks a value in the second list.
                case 1:
                    EntriesList2 = new ObservableCollection<object>(RdmTreeGridViewModel.GetManufacturerLabels());
                    break;
                case 2:
                    EntriesList2 = new ObservableCollection<object>(RdmTreeGridViewModel.GetSoftwareVersionLabels());
                    break;
                case 3:
                    EntriesList2 = new ObservableCollection<object>(RdmTreeGridViewModel.GetDmx512StartAddress());
                    break;
                case 4:
                    EntriesList2 = new ObservableCollection<object>(RdmTreeGridViewModel.GetDeviceModelDescriptions());
                    break;
                case 5:
                    EntriesList2 = new ObservableCollection<object>(RdmTreeGridViewModel.GetPowerStates());
                    break;
            }
        }

        private void OnItem2SelectionChanged(object parameter)
        {
            // Both selections are read as strings; a null or non-string item yields null.
            var category = SelectedListItem1 as string;
            var value = SelectedListItem2 as string;
            // Raises ListItemSelected only when both selections are strings, so clearing either
            // list's selection sends nothing.
            if (value != null && category != null)
            {
                OnListItemSelected(this, new SelectListItemEventArgs(category, value));
            }
        }

        #endregion
    }
}
