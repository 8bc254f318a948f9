/*
 * Mirrors an RDM run-time topology as a flat, filtered and sorted row list for a tree grid.
 * Topology change events from the run-time model become view models in a dictionary of device
 * roots, and each root holds its sensors, subdevices and virtual subdevices as nested children. A
 * one-shot 100 ms timer merges bursts of changes into one pass. After it fires, a background task
 * walks the dictionary depth-first and inserts or removes rows in an observable collection on the
 * UI dispatcher. Search, category and status events from the devices view model update the filter
 * state and refresh the collection view, whose filter callback decides which rows are visible. Two
 * locks guard the dictionary and the row collection, and the rebuild takes the dictionary lock
 * first with the collection lock inside it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Collections.Generic;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Interfaces.Rdm;
using System.Linq;
using System.Timers;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.Rdm.Enum;
using UpdateDisplayStatusIndicatorFilterSettingEventArgs = Sympholight.Rdm.UpdatedRdmInfoFilterStatusEventArgs;
using UpdateFilterSearchTextEventArgs = Sympholight.Rdm.UpdatedRdmInfoFilterEventArgs;
using UpdateFilterCategoryEventArgs = Sympholight.Rdm.UpdatedUIDInfoEventArgs;
using Timer = System.Timers.Timer;

namespace Sympholight.Rdm.ViewModel
{
    /// <summary>
    /// ViewModel for the tree view container
    /// </summary>
    public partial class RdmTreeGridViewModel : ViewModelBase, IDisposable
    {
        #region static members

        /// <summary>
        /// Static, so one primary sort column is shared by every instance of this view model;
        /// PrimarySortColumn reads and writes it.
        /// </summary>
        private static RdmTreeColumn mPrimarySortColumn;
        #endregion

        #region instance members

        /// <summary>
        /// Keyed by device root id and holding only device root view models; sensors, subdevices
        /// and virtual subdevices are reached through each entry's Children. Every shown read and
        /// write happens under _topologyGuardian.
        /// </summary>
        private readonly Dictionary<RdmModelElementId, TopologyElementViewModel> mTopologyElementDictionary;
        /// <summary>
        /// Lock for mTopologyElementDictionary and the child trees reached through it.
        /// </summary>
        private readonly object _topologyGuardian = new object();
        /// <summary>
        /// Lock for mObtervableTopologyCollection, held around each insert, removal, index search
        /// and view refresh.
        /// </summary>
        private readonly object _observableTopologyGuardian = new object();
        /// <summary>
        /// Dispatcher of the constructing thread; row inserts and removals run on its thread,
        /// directly or through BeginInvoke.
        /// </summary>
        private readonly Dispatcher mUiDispatcher;
        private readonly RdmDevicesViewModel mDevicesViewModel;
        private readonly SympholightRdmManager mSymholightRdmManager;
        /// <summary>
        /// Flat row list behind the collection view, filled in depth-first order (device, sensor,
        /// subdevice, virtual subdevice) by OnBuildSensorControlModel.
        /// </summary>
        private readonly ObservableCollection<TopologyElementViewModel> mObtervableTopologyCollection;
        /// <summary>
        /// One-shot refresh timer: AutoReset is false, so each start yields one rebuild, and
        /// ReceiveDevicesDiscovered does not restart it while it is already running.
        /// </summary>
        private readonly Timer mTimer;
        /// <summary>
        /// Set by the first Dispose call so that later calls return at once.
        /// </summary>
        private bool mIsDisposed;
        /// <summary>
        /// Search text, kept upper-cased; while it is empty, every device, sensor, subdevice and
        /// virtual subdevice row passes the search check.
        /// </summary>
        private string mFilterSearchText = "";
        /// <summary>
        /// Selected category and value from the devices view model, compared against row attributes
        /// in IsTopologyElementViewModelFilterByCategory.
        /// </summary>
        private string mFilterCategory;
        private string mFilterValue;
        private ColumnViewModel mDeviceColumn;
        private ColumnViewModel mLabelColumn;
        private ColumnViewModel mManufacturerColumn;
        private ColumnViewModel mDmxAddressColumn;
        private ColumnViewModel mSensorCountColumn;
        private ColumnViewModel mPersonalityColumn;
        /// <summary>
        /// Status, patch and activity flags written by OnDishStatusFilter; all start true.
        /// </summary>
        private bool mDisconnectedFilter = true;
        private bool mUnkownDeviceFilter = true;
        private bool mKnownDeviceFilter = true;
        private bool mSensorFilter = true;
        private bool mNoSensorFilter = true;
        private bool mActivDevice = true;
        private bool mInactiveDevice = true;

        /// <summary>
        /// Raised by the rebuild task while rows are being added or removed and lowered at its end;
        /// volatile so other threads see the change without locking.
        /// </summary>
        public volatile bool DoBlockMouseWheelEvents = false;

        #endregion

        #region ctor/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rdmDevicesViewVM">ViewModel for all RDM devices</param>
        /// <param name="sympholightRdmManager">hardware bridge for RDM</param>
        public RdmTreeGridViewModel(RdmDevicesViewModel rdmDevicesViewVM, SympholightRdmManager sympholightRdmManager)
        {
            // Only the devices view model is checked, because its events are subscribed below and
            // unsubscribed in Dispose.
            if (rdmDevicesViewVM == null)
            {
                throw new ArgumentNullException(nameof(rdmDevicesViewVM));
            }

            // enable/disable expanding of topology nodes without child
            ExpandOnlySingleChildList = false;

            // CurrentDispatcher belongs to whichever thread runs the constructor, so the instance
            // must be created on the UI thread for the later CheckAccess and BeginInvoke calls to
            // target it.
            mUiDispatcher = Dispatcher.CurrentDispatcher;
            // Fills the six column view models and raises PropertyChanged for each.
            InitializeColumnViewModels();

            mTopologyElementDictionary = new Dictionary<RdmModelElementId, TopologyElementViewModel>();

            mDevicesViewModel = rdmDevicesViewVM;
            mSymholightRdmManager = sympholightRdmManager;

            // initialize the collection source between the observable collection and the view
            mObtervableTopologyCollection = new ObservableCollection<TopologyElementViewModel>();
            // Live sorting, filtering and grouping are off, so a change to a row's properties does
            // not move or hide that row until TopologyCollectionView.Refresh runs.
            TopologyCollectionViewSource = new CollectionViewSource
            {
                Source = mObtervableTopologyCollection,
                CollectionViewType = null,
                Culture = null,
                IsLiveSortingRequested = false,
                IsLiveFilteringRequested = false,
                IsLiveGroupingRequested = false,
            };

            // Rows are sorted by their Device property in ascending order.
            TopologyCollectionViewSource.SortDescriptions.Add(new SortDescription(@"Device", ListSortDirection.Ascending));
            // On each refresh, every row in the view passes through OnTopologyIsFiltering.
            TopologyCollectionViewSource.Filter += OnTopologyIsFiltering;

            // callback after 100ms
            mTimer = new Timer(100);
            // Elapsed fires on a thread-pool thread; the handler only starts the background
            // rebuild.
            mTimer.Elapsed += OnRefreshTimerElapsed;
            // One shot: the timer stops after firing and is started again by
            // ReceiveDevicesDiscovered.
            mTimer.AutoReset = false;
            // Starting the timer here gives a first rebuild about 100 ms after construction, even
            // before any topology event arrives.
            mTimer.Enabled = true;

            // Filter and collapse requests from the devices view model; Dispose removes the same
            // four handlers.
            rdmDevicesViewVM.SearchRequested += OnDishSearchFilter;
            rdmDevicesViewVM.ListItemSelected += OnDishCategoryFilter;
            rdmDevicesViewVM.FilterViewChanged += OnDishStatusFilter;
            rdmDevicesViewVM.CollapseAllRequested += OnDishCollapseAll;
            // RdmDevicesViewModel raises no reset-to-default.
            // rdmDevicesViewVM.DishResetToDefaultFilter += OnDishResetToDefaultFilter;
        }

        #endregion

        #region implements IDisposable

        /// <summary>
        /// Dispose the instance
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return here, so handlers are removed and view models disposed only
            // once.
            if (mIsDisposed)
            {
                return;
            }

            mIsDisposed = true;

            // remove event handler from view model
            TopologyCollectionViewSource.Filter -= OnTopologyIsFiltering;

            // remove event handler from RDM Run-Time Model
            RdmRunTimeModel.TopologyElementChanged -= OnRdmRunTimeModelTopologyElementChanged;

            // Unsubscribing means the devices view model no longer reaches this instance through
            // these events.
            mDevicesViewModel.SearchRequested -= OnDishSearchFilter;
            mDevicesViewModel.ListItemSelected -= OnDishCategoryFilter;
            mDevicesViewModel.FilterViewChanged -= OnDishStatusFilter;
            mDevicesViewModel.CollapseAllRequested -= OnDishCollapseAll;
            // mDevicesViewModel.DishResetToDefaultFilter -= OnDishResetToDefaultFilter;

            // dispose all rdm tree view model objects
            lock (_topologyGuardian)
            {
                // Each device root view model loses this class's delete handler and is disposed,
                // and the dictionary is then emptied under the same lock.
                foreach (var tevm in mTopologyElementDictionary.Values)
                {
                    tevm.DeleteTopologyElementRequestedEventHandler -= OnDeleteTopologyElementRequested;
                    tevm.Dispose();
                }

                mTopologyElementDictionary.Clear();
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Runtime Model
        /// </summary>
        public IRdmRunTimeModel RdmRunTimeModel { get; private set; }

        /// <summary>
        /// ViewModel for the DeviceColumn Header
        /// </summary>
        public ColumnViewModel DeviceColumn
        {
            get => mDeviceColumn;
            // The column setters are private and are called only from InitializeColumnViewModels.
            private set
            {
                mDeviceColumn = value;
                OnPropertyChanged(nameof(DeviceColumn));
            }
        }

        /// <summary>
        /// ViewModel for the Device Label column header
        /// </summary>
        public ColumnViewModel LabelColumn
        {
            get => mLabelColumn;
            private set
            {
                mLabelColumn = value;
                OnPropertyChanged(nameof(LabelColumn));
            }
        }

        /// <summary>
        /// ViewModel for the Manufacturer column header
        /// </summary>
        public ColumnViewModel ManufacturerColumn
        {
            get => mManufacturerColumn;
            private set
            {
                mManufacturerColumn = value;
                OnPropertyChanged(nameof(ManufacturerColumn));
            }
        }

        /// <summary>
        /// ViewModel for the DmxAddress column header
        /// </summary>
        public ColumnViewModel DmxAddressColumn
        {
            get => mDmxAddressColumn;
            private set
            {
                mDmxAddressColumn = value;
                OnPropertyChanged(nameof(DmxAddressColumn));
            }
        }

        /// <summary>
        /// ViewModel for the SensorCount column header
        /// </summary>
        public ColumnViewModel SensorCountColumn
        {
            get => mSensorCountColumn;
            private set
            {
                mSensorCountColumn = value;
                OnPropertyChanged(nameof(SensorCountColumn));
            }
        }

        /// <summary>
        /// ViewModel for the Personality column header
        /// </summary>
        public ColumnViewModel PersonalityColumn
        {
            get => mPersonalityColumn;
            private set
            {
                mPersonalityColumn = value;
                OnPropertyChanged(nameof(PersonalityColumn));
            }
        }

        /// <summary>
        /// ViewModel for the TopologyCollectionView
        /// </summary>
        public ICollectionView TopologyCollectionView => TopologyCollectionViewSource.View;

        /// <summary>
        ///  CollectionViewSource for the topology tree
        /// </summary>
        public CollectionViewSource TopologyCollectionViewSource { get; }

        /// <summary>
        /// Gets or sets the primary sort column
        /// Value of type RdmTreeColumn, null value if none set
        /// </summary>
        public RdmTreeColumn PrimarySortColumn
        {
            get => mPrimarySortColumn;
            set
            {
                // Equal values are ignored, so PropertyChanged fires only on a real change. It
                // fires only on the instance whose setter was called, even though the value is
                // shared.
                if (mPrimarySortColumn == value)
                {
                    return;
                }

                mPrimarySortColumn = value;
                OnPropertyChanged(nameof(PrimarySortColumn));
            }
        }

        /// <summary>
        /// Plain flag with no change notification; the constructor sets it to false.
        /// </summary>
        private bool mExpandOnlySingleChildList;
        /// <summary>
        /// This property holds the information about to display groups without childs.
        /// </summary>
        public bool ExpandOnlySingleChildList
        {
            get => mExpandOnlySingleChildList;
            set => mExpandOnlySingleChildList = value;
        }

        /// <summary>
        /// Method to collapse all device nodes
        /// </summary>
        /// <param name="expectNode"></param>
        public void CollapseAllDeviceNodesExpect(TopologyElementViewModel expectNode)
        {
            // Walks the flat row list, not the dictionary, so only rows already inserted by a
            // rebuild are collapsed. The given node and null entries are left alone, and sensor or
            // subdevice rows are never touched.
            for (var i = 0; i < mObtervableTopologyCollection.Count; i++)
            {
                var tevm = mObtervableTopologyCollection[i];
                if (tevm == null)
                {
                    continue;
                }

                // Reference comparison: the node to keep must be the same view model instance that
                // is held in the list.
                if (tevm == expectNode)
                {
                    continue;
                }

                if (tevm.TopologyElement.Id.TargetModelElement == RdmModelElementTarget.DeviceRootElement)
                {
                    if (tevm.IsExpanded)
                    {
                        tevm.IsExpanded = false;
                    }
                }
            }
        }


        /// <summary>
        ///     Collects all manufacturer labels of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetManufacturerLabels()
        {
            // SortedSet removes duplicates and orders entries with the default string comparer, so
            // two devices from the same manufacturer yield one entry.
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    // Walks device root, then sensor, then subdevice, then virtual subdevice.
                    // Labels are read only at the subdevice and virtual subdevice levels, never
                    // from device or sensor rows.
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children)
                        {
                            // A missing attribute becomes a null label through the
                            // null-conditional, and null or empty labels are skipped.
                            var label = subDevice.Value.TopologyElement.GetAttribute("ManufacLabel", "ManufacLabel")?.GetTextValue();
                            if (!string.IsNullOrEmpty(label))
                            {
                                labels.Add(label);
                            }

                            foreach (var vsubDevice in subDevice.Value.Children.Values)
                            {
                                label = vsubDevice.TopologyElement.GetAttribute("ManufacLabel", "ManufacLabel")?.GetTextValue();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    labels.Add(label);
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }
        /// <summary>
        ///     Collects all device labels of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetDeviceLabels()
        {
            // Same walk and rules as GetManufacturerLabels, reading the DeviceLabel attribute
            // instead.
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children.Values)
                        {
                            var label = subDevice.TopologyElement.GetAttribute("DeviceLabel", "DeviceLabel")?.GetTextValue();
                            if (!string.IsNullOrEmpty(label))
                            {
                                labels.Add(label);
                            }

                            foreach (var vsubDevice in subDevice.Children.Values)
                            {
                                label = vsubDevice.TopologyElement.GetAttribute("DeviceLabel", "DeviceLabel")?.GetTextValue();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    labels.Add(label);
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }

        /// <summary>
        ///     Collects all software versions of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetSoftwareVersionLabels()
        {
            // Same walk, reading SoftwareVersion. Versions are compared as text, so "10" sorts
            // before "9".
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children.Values)
                        {
                            var label = subDevice.TopologyElement.GetAttribute("SoftwareVersion", "SoftwareVersion")?.GetTextValue();
                            if (!string.IsNullOrEmpty(label))
                            {
                                labels.Add(label);
                            }

                            foreach (var vsubDevice in subDevice.Children.Values)
                            {
                                label = vsubDevice.TopologyElement.GetAttribute("SoftwareVersion", "SoftwareVersion")?.GetTextValue();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    labels.Add(label);
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }

        /// <summary>
        ///     Collects all device model descriptions of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetDeviceModelDescriptions()
        {
            // Same walk, reading the DeviceModelDescription attribute.
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children.Values)
                        {
                            var label = subDevice.TopologyElement.GetAttribute("DeviceModelDescription", "DeviceModelDescription")?.GetTextValue();
                            if (!string.IsNullOrEmpty(label))
                            {
                                labels.Add(label);
                            }

                            foreach (var vsubDevice in subDevice.Children.Values)
                            {
                                label = vsubDevice.TopologyElement.GetAttribute("DeviceModelDescription", "DeviceModelDescription")?.GetTextValue();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    labels.Add(label);
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }

        /// <summary>
        ///     Collects all device power states of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetPowerStates()
        {
            // Same walk, but PowerState is read as a byte attribute and shown as its RdmPowerState
            // name; an attribute of any other type fails the as-cast and is skipped.
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children.Values)
                        {
                            var attribute = subDevice.TopologyElement.GetAttribute("PowerState", "PowerState") as RdmAttribute<byte>;
                            if (attribute != null)
                            {
                                // A byte with no matching enum member converts to its number as
                                // text, so the set can hold digits as well as names.
                                var powerstate = (RdmPowerState) attribute.Value;
                                labels.Add(powerstate.ToString());
                            }

                            foreach (var vsubDevice in subDevice.Children.Values)
                            {
                                attribute = vsubDevice.TopologyElement.GetAttribute("PowerState", "PowerState") as RdmAttribute<byte>;
                                if (attribute != null)
                                {
                                    var powerstate = (RdmPowerState)attribute.Value;
                                    labels.Add(powerstate.ToString());
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }

        /// <summary>
        ///     Collects all dmx address of the tree items
        /// </summary>
        /// <returns>a SortedList</returns>
        public SortedSet<string> GetDmx512StartAddress()
        {
            // Same walk, reading the DMX start address as text. Addresses sort as strings, so
            // "100" comes before "25".
            var labels = new SortedSet<string>();

            lock (_topologyGuardian)
            {
                foreach (var device in mTopologyElementDictionary.Values)
                {
                    foreach (var sensor in device.Children.Values)
                    {
                        foreach (var subDevice in sensor.Children.Values)
                        {
                            var label = subDevice.TopologyElement.GetAttribute(RdmStaticDefs.DmxStartAddress, RdmStaticDefs.DmxStartAddress)?.GetTextValue();
                            if (!string.IsNullOrEmpty(label))
                            {
                                labels.Add(label);
                            }

                            foreach (var vsubDevice in subDevice.Children.Values)
                            {
                                label = vsubDevice.TopologyElement.GetAttribute(RdmStaticDefs.DmxStartAddress, RdmStaticDefs.DmxStartAddress)?.GetTextValue();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    labels.Add(label);
                                }
                            }
                        }
                    }
                }
            }

            return labels;
        }

        /// <summary>
        /// Method to intialize CollectionViewSource with a RdmRunTimeModel (tree)
        /// </summary>
        /// <param name="rdmRunTimeModel">the RdmRunTimeModel</param>
        public void Initialize(IRdmRunTimeModel rdmRunTimeModel)
        {
            // Subscribes to topology changes; from then on, Added and Removed events update the
            // dictionary and start the refresh timer.
            RdmRunTimeModel = rdmRunTimeModel;
            RdmRunTimeModel.TopologyElementChanged += OnRdmRunTimeModelTopologyElementChanged;
        }

        /// <summary>
        /// Finds a ViewModel (thread safe)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TopologyElementViewModel GetElement(RdmModelElementId id)
        {
            // Finds a view model by starting at the device root and stepping down one level at a
            // time, using one GetParentId step per level.
            lock (_topologyGuardian)
            {
                switch (id.TargetModelElement)
                {
                    case RdmModelElementTarget.DeviceRootElement:
                        // TryGetValue only tests whether the key is present; the indexer then
                        // reads the same key.
                        return mTopologyElementDictionary.TryGetValue(id, out _) ? mTopologyElementDictionary[id] : null;

                    case RdmModelElementTarget.SensorRootElement:
                        // A sensor id's parent is its device root, which is the dictionary key.
                        return mTopologyElementDictionary.TryGetValue(id.GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId()].Children.TryGetValue(id, out _) ? mTopologyElementDictionary[id.GetParentId()].Children[id] : null;

                    case RdmModelElementTarget.Subdevice:
                        // For a subdevice, two GetParentId steps reach the device root and one
                        // step reaches the sensor; if any level is missing, the result is null.
                        return mTopologyElementDictionary.TryGetValue(id.GetParentId().GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId().GetParentId()].Children.TryGetValue(id.GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId().GetParentId()].Children[id.GetParentId()].Children.TryGetValue(id, out _) ? mTopologyElementDictionary[id.GetParentId().GetParentId()].Children[id.GetParentId()].Children[id] : null;

                    case RdmModelElementTarget.VirtualSubdevice:
                        // Three steps up reach the device root. Each && stops at the first missing
                        // level, so an incomplete path returns null instead of throwing.
                        return mTopologyElementDictionary.TryGetValue(id.GetParentId().GetParentId().GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId().GetParentId().GetParentId()].Children.TryGetValue(id.GetParentId().GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId().GetParentId().GetParentId()].Children[id.GetParentId().GetParentId()].Children.TryGetValue(id.GetParentId(), out _) && mTopologyElementDictionary[id.GetParentId().GetParentId().GetParentId()].Children[id.GetParentId().GetParentId()].Children[id.GetParentId()].Children.TryGetValue(id, out _) ? mTopologyElementDictionary[id.GetParentId().GetParentId().GetParentId()].Children[id.GetParentId().GetParentId()].Children[id.GetParentId()].Children[id] : null;

                    default:
                        // Controller, port and any other target are not stored here and throw
                        // ArgumentException.
                        throw new ArgumentException("RdmModelElementId is not RdmModelElementRoot, RdmModelElementDevice or RdmModelElementSensor");
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Method is invoked, if a device is added to the device model
        /// </summary>
        /// <param name="rdmTopologyElement">the added device</param>
        internal void AddTopologyElement(RdmTopologyElement rdmTopologyElement)
        {
            // A null element is ignored.
            if (rdmTopologyElement == null)
            {
                return;
            }

            // The device root gets a null parent and starts collapsed.
            var tevm = new TopologyElementViewModel(this, null, rdmTopologyElement, RdmRunTimeModel, mSymholightRdmManager)
            {
                IsExpanded = false
            };
            // Delete requests from this row come back to OnDeleteTopologyElementRequested; Dispose
            // removes this handler.
            tevm.DeleteTopologyElementRequestedEventHandler += OnDeleteTopologyElementRequested;

            lock (_topologyGuardian)
            {
                // Dictionary.Add throws ArgumentException if the same device id is added twice.
                // The new row becomes visible only after the next rebuild copies it into the
                // observable list.
                mTopologyElementDictionary.Add(tevm.TopologyElementId, tevm);
            }
        }

        /// <summary>
        /// Method is invoked, if a sensor is added to the device model
        /// </summary>
        /// <param name="rdmTopologyElement">the added device sensor</param>
        internal void AddSensor(RdmTopologyElement rdmTopologyElement)
        {
            if (rdmTopologyElement == null)
            {
                return;
            }

            lock (_topologyGuardian)
            {
                // The parent lookup and the child insert share one hold of the lock, so a device
                // removal, which takes the same lock, cannot run between them. If there is no
                // parent device, the sensor is dropped.
                if (mTopologyElementDictionary.TryGetValue(rdmTopologyElement.Id.GetParentId(), out var value))
                {
                    var tevm = new TopologyElementViewModel(this, value, rdmTopologyElement, RdmRunTimeModel, mSymholightRdmManager)
                    {
                        IsExpanded = false
                    };
                    tevm.DeleteTopologyElementRequestedEventHandler += OnDeleteTopologyElementRequested;

                    value.TryAddChild(tevm);
                }
            }
        }

        /// <summary>
        /// Method is invoked, if a virtual subdevice is added to the device model
        /// </summary>
        /// <param name="rdmTopologyElement">the added virtual subdevice</param>
        internal void AddVirtualSubDevice(RdmTopologyElement rdmTopologyElement)
        {
            if (rdmTopologyElement == null)
            {
                return;
            }

            // find the parent TopologyElementViewModel for the virtual subdevice within the topology element dictionary
            var parenttevm = GetElement(rdmTopologyElement.Id.GetParentId());

            // GetElement takes and releases the dictionary lock, and the child is then created and
            // added outside it. A missing parent drops the virtual subdevice.
            if (parenttevm == null)
            {
                return;
            }

            // The parent is the subdevice view model, found by GetElement from the virtual
            // subdevice's parent id.
            var tevm = new TopologyElementViewModel(this, parenttevm, rdmTopologyElement, RdmRunTimeModel, mSymholightRdmManager)
            {
                IsExpanded = false
            };
            tevm.DeleteTopologyElementRequestedEventHandler += OnDeleteTopologyElementRequested;

            parenttevm.TryAddChild(tevm);
        }


        /// <summary>
        /// Method is invoked, if a subdevice is added to the device model
        /// </summary>
        /// <param name="rdmTopologyElement">the added subdevice</param>
        internal void AddSubDevice(RdmTopologyElement rdmTopologyElement)
        {
            if (rdmTopologyElement == null)
            {
                return;
            }

            // find the parent TopologyElementViewModel for the subdevice within the topology element dictionary
            var parenttevm = GetElement(rdmTopologyElement.Id.GetParentId());

            // As for virtual subdevices, the sensor parent is looked up through GetElement; if it
            // is missing, the subdevice is dropped.
            if (parenttevm == null)
            {
                return;
            }

            // The parent is the sensor view model holding this subdevice.
            var tevm = new TopologyElementViewModel(this, parenttevm, rdmTopologyElement, RdmRunTimeModel, mSymholightRdmManager)
            {
                IsExpanded = false
            };
            tevm.DeleteTopologyElementRequestedEventHandler += OnDeleteTopologyElementRequested;

            parenttevm.TryAddChild(tevm);
        }

        /// <summary>
        /// Method is invoked, if a deletion of a topology element is requested
        /// </summary>
        /// <param name="id">id of the target model element</param>
        internal void RemoveTopologyElement(RdmModelElementId id)
        {
            lock (_topologyGuardian)
            {
                switch (id.TargetModelElement)
                {
                    // Removing a device root takes its whole subtree out of the dictionary. Its
                    // rows leave the list on the next rebuild, because their RuntimeIds are no
                    // longer found during the walk.
                    case RdmModelElementTarget.DeviceRootElement:
                        // remove device -> delete UI 
                        mTopologyElementDictionary.Remove(id);
                        break;

                    // A sensor is looked up under its device root; if the device is already gone,
                    // nothing happens.
                    case RdmModelElementTarget.SensorRootElement:
                        // remove sensor -> delete UI 
                        if (mTopologyElementDictionary.TryGetValue(id.GetParentId(), out var parenttevma))
                        {
                            parenttevma.TryRemoveChild(id);

                            // there are no more sensors under this device -> the device must be collapsed
                            if (parenttevma.Children.Count == 0)
                            {
                                // Collapse the node
                                parenttevma.IsExpanded = false;
                            }
                        }

                        break;
                    // Two levels up is the device root, and one level up is the sensor that holds
                    // this subdevice.
                    case RdmModelElementTarget.Subdevice:

                        // remove subdevice -> delete UI 
                        if (mTopologyElementDictionary.TryGetValue(id.GetParentId().GetParentId(), out var devicetevm) &&
                            devicetevm.Children.TryGetValue(id.GetParentId(), out var parenttevm))
                        {
                            parenttevm.TryRemoveChild(id);

                            // there are no more subdevices under this sensor -> the sensor must be collapsed
                            if (parenttevm.Children.Count == 0)
                            {
                                // Collapse the node
                                parenttevm.IsExpanded = false;
                            }
                        }
                        break;

                    // The three-level path matches the one in GetElement; if any level is missing,
                    // the removal does nothing.
                    case RdmModelElementTarget.VirtualSubdevice:
                        // remove virtual subdevice
                        if (mTopologyElementDictionary.TryGetValue(id.GetParentId().GetParentId().GetParentId(), out var roottevm) &&
                            roottevm.Children.TryGetValue(id.GetParentId().GetParentId(), out var sensortevm) &&
                            sensortevm.Children.TryGetValue(id.GetParentId(), out var viewmodel))
                        {
                            viewmodel.TryRemoveChild(id);

                            // there are no more virtual subdevices under this subdevice -> the subdevice must be collapsed
                            if (viewmodel.Children.Count == 0)
                            {
                                // Collapse the node
                                viewmodel.IsExpanded = false;
                            }
                        }
                        break;

                    default:
                        // Other targets throw, as in GetElement.
                        throw new ArgumentException("RdmModelElementId is not RdmModelElementRoot, RdmModelElementDevice or RdmModelElementSensor");
                }
            }
        }


        /// <summary>
        /// Rebuilds the topology collection immediately or after the refresh timer has elapsed
        /// </summary>
        internal void ReceiveDevicesDiscovered(bool discoveredState)
        {
            // true rebuilds at once and stops the timer. false starts the timer only if it is
            // idle, so a burst of changes is merged. Example: three Added events 30 ms apart start
            // the timer once, and one rebuild runs about 100 ms after the first event.
            if (discoveredState)
            {
                UpdateTopologyElementControlModel();
            }
            else
            {
                if (!mTimer.Enabled)
                {
                    mTimer.Enabled = true;
                }
            }
        }

        internal void InvokeRefreshTopologyCollectionView()
        {
            // Refresh re-runs OnTopologyIsFiltering and the Device sort over every row. Holding
            // the lock keeps list inserts and removals, which take the same lock, from
            // interleaving with that pass.
            lock (_observableTopologyGuardian)
            {
                TopologyCollectionView.Refresh();
            }
        }
        /// <summary>
        /// Callback member
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDishResetToDefaultFilter(object sender, EventArgs e)
        {
            // Calls the overload with immediate set to true, unlike the public CollapseAll and
            // OnDishCollapseAll.
            CollapseAll(true);
        }

        /// <summary>
        ///     Collapses all nodes of the tree
        /// </summary>
        public void CollapseAll()
        {
            // Collapses with immediate set to false.
            CollapseAll(false);
        }

        private void CollapseAll(bool immediate)
        {
            // Runs on a pool thread so that walking every device does not block the caller; the
            // view refresh is then posted to the UI dispatcher.
            Task.Run(() =>
            {
                lock (_topologyGuardian)
                {
                    foreach (var viewModel in mTopologyElementDictionary.Values)
                    {
                        // Called on each device root under the dictionary lock; both arguments are
                        // passed straight to the view model.
                        viewModel.ExpandCollapseRc(1, immediate);
                    }
                }
                // From the Task.Run thread this check fails unless the dispatcher belongs to that
                // thread, so the refresh is usually queued with BeginInvoke.
                if (mUiDispatcher.CheckAccess())
                {
                    InvokeRefreshTopologyCollectionView();
                }
                else
                {
                    mUiDispatcher.BeginInvoke(new Action(InvokeRefreshTopologyCollectionView));
                }
            });
        }

        private void OnDishCollapseAll(object sender, EventArgs e)
        {
            CollapseAll(false);
        }

        private void OnDishStatusFilter(object sender, UpdateDisplayStatusIndicatorFilterSettingEventArgs e)
        {
            // TryGetValue writes false when a key is missing, so a setting left out of the event
            // turns that flag off instead of keeping its old value.
            e.StatusFilterSettings.TryGetValue(RdmFilterStatusType.Disconnected, out mDisconnectedFilter);
            e.StatusFilterSettings.TryGetValue(RdmFilterStatusType.Unknown, out mUnkownDeviceFilter);
            e.StatusFilterSettings.TryGetValue(RdmFilterStatusType.Known, out mKnownDeviceFilter);
            e.PatchStatusFilterSetting.TryGetValue(Enum.RdmFilterPatchStatusType.ShowPatched, out mSensorFilter);
            e.PatchStatusFilterSetting.TryGetValue(Enum.RdmFilterPatchStatusType.ShowUnpatched, out mNoSensorFilter);
            e.ActiveFilterSetting.TryGetValue(Enum.RdmFilterActiveStatusType.Active, out mActivDevice);
            e.ActiveFilterSetting.TryGetValue(Enum.RdmFilterActiveStatusType.Inactive, out mInactiveDevice);
            // The refresh runs on whichever thread raised the event.
            InvokeRefreshTopologyCollectionView();
        }

        private void OnRdmRunTimeModelTopologyElementChanged(object sender,
            RdmModelTopologyElementChangedEventArgs args)
        {
            // Only Added and Removed are handled; any other event type is ignored.
            switch (args.EventType)
            {
                case RdmModelEventType.Added:
                    // Added elements are routed by their target level. Other targets, such as
                    // controller or port, are not added but still start the timer.
                    if (args.ModelElementId.TargetModelElement == RdmModelElementTarget.DeviceRootElement)
                    {
                        AddTopologyElement(args.ModelElement);
                    }
                    else
                    {
                        if (args.ModelElementId.TargetModelElement ==RdmModelElementTarget.SensorRootElement)
                        {
                            AddSensor(args.ModelElement);
                        }
                        else if (args.ModelElementId.TargetModelElement == RdmModelElementTarget.Subdevice)
                        {
                            AddSubDevice(args.ModelElement);
                        }
                        else if (args.ModelElementId.TargetModelElement == RdmModelElementTarget.VirtualSubdevice)
                        {
                            AddVirtualSubDevice(args.ModelElement);
                        }
                    }

                    // The new view model is not yet in the flat list; starting the timer schedules
                    // the rebuild that inserts it.
                    ReceiveDevicesDiscovered(false);

                    break;

                case RdmModelEventType.Removed:

                    // The element leaves the dictionary before the timer starts, so the rebuild no
                    // longer finds it and drops its row.
                    RemoveTopologyElement(args.ModelElementId);
                    ReceiveDevicesDiscovered(false);

                    break;
            }
        }

        /// <summary>
        /// Handles a row's own delete request: the element is removed here first, then from the
        /// run-time model, and a rebuild is then scheduled.
        /// </summary>
        private void OnDeleteTopologyElementRequested(object sender, ValueEventArgs<RdmTopologyElement> args)
        {
            // A request without an element is ignored.
            if (args.Value == null)
            {
                return;
            }

            // update the observable collection within the view model
            RemoveTopologyElement(args.Value.Id);
            // update the runtime model within the device manager
            RdmRunTimeModel.RemoveTopologyElement(args.Value.Id);
            // update the view
            ReceiveDevicesDiscovered(false);
        }

        private void OnDishSearchFilter(object sender, UpdateFilterSearchTextEventArgs e)
        {
            // Stored upper-cased so it can be compared with upper-cased row text; a null search
            // text becomes empty, which lets every row through the search check.
            mFilterSearchText = e.SearchText?.ToUpper() ?? string.Empty;

            ReFilter();
        }

        private void OnDishCategoryFilter(object sender, UpdateFilterCategoryEventArgs e)
        {
            // Category and value are stored as a pair, and both are read on every filter call.
            mFilterCategory = e.Category;
            mFilterValue = e.Value;

            ReFilter();
        }

        /// <summary>
        /// Method is called application side if filter category and/or value should be refreshed
        /// 
        /// </summary>
        private void ReFilter()
        {
            // Only refreshes; OnTopologyIsFiltering reads the new filter state during that
            // refresh.
            InvokeRefreshTopologyCollectionView();
        }

        /// <summary>
        /// The filter of the tree's view: controller and port rows always show; the other rows show
        /// when they pass both the category and the search text.
        /// </summary>
        private void OnTopologyIsFiltering(object sender, FilterEventArgs e)
        {
            // An item that is not a view model gives a null target and a null row. The search
            // check returns false for a null row, so such items are hidden.
            var tevm = e.Item as TopologyElementViewModel;
            var target = tevm?.TopologyElementId.TargetModelElement;
            // Example: a subdevice row is shown only if its category attribute matches
            // mFilterValue (or the default category is selected) and one of its searched columns
            // contains the search text.
            e.Accepted = target == RdmModelElementTarget.Controller || target == RdmModelElementTarget.Port
                         || (IsTopologyElementViewModelFilterByCategory(tevm) && IsTopologyElementViewModelFilterBySearchText(tevm));
        }

        private bool IsTopologyElementViewModelFilterByCategory(TopologyElementViewModel tevm)
        {
            // Device and sensor rows always pass the category check; only subdevice and virtual
            // subdevice rows are matched against the category.
            if (tevm?.TopologyElementId.TargetModelElement == RdmModelElementTarget.DeviceRootElement)
            {
                return true;
            }
                
            if (tevm?.TopologyElementId.TargetModelElement == RdmModelElementTarget.SensorRootElement)
            {
                return true;
            }

            // Selecting the default category, as defined by the devices view model, turns category
            // filtering off.
            if (mFilterCategory == mDevicesViewModel.DefaultCategory)
            {
                return true;
            }

            // The DMX start address is compared as text, so a filter value of "001" does not match
            // an attribute text of "1".
            if (mFilterCategory == RdmStaticDefs.DmxStartAddress)
            {
                // GetAttribute receives the DMX key and mFilterCategory, which here hold the same
                // text.
                if (tevm?.TopologyElement?.GetAttribute(RdmStaticDefs.DmxStartAddress, mFilterCategory)?.GetTextValue() == mFilterValue)
                {
                    return true;
                }

                return false;
            }

            if (mFilterCategory == "PowerState")
            {
                // The filter value is parsed as an RdmPowerState name or number and compared with
                // the row's byte attribute cast to that enum. A failed parse or an attribute that
                // is not a byte hides the row.
                if (System.Enum.TryParse(mFilterValue, out RdmPowerState resultPowerState) && tevm?.TopologyElement?.GetAttribute("PowerState",  "PowerState") is RdmAttribute<byte> attribute)
                {
                    if (resultPowerState == (RdmPowerState) attribute.Value)
                    {
                        return true;
                    }
                }

                return false;
            }

            // Any other category is passed as both attribute arguments and compared as text; a row
            // without the attribute yields null, which matches only a null filter value.
            if (tevm?.TopologyElement?.GetAttribute(mFilterCategory, mFilterCategory)?.GetTextValue() == mFilterValue)
            {
                return true;
            }

            return false;
        }

        private bool IsTopologyElementViewModelFilterBySearchText(TopologyElementViewModel tevm)
        {
            // only filter, if its not the first element of the tree
            if (tevm != null)
            {
                // Device and sensor rows are searched only in their Device text. Subdevice and
                // virtual subdevice rows are also searched in DMX address, label, manufacturer and
                // sensor count. Example: the search "12" shows a subdevice whose DMX address is
                // 12, but not a device row with no 12 in its Device text.
                switch (tevm.TopologyElementId.TargetModelElement)
                {
                    case RdmModelElementTarget.DeviceRootElement:
                        if (tevm.Device.ToUpper().Contains(mFilterSearchText))
                        {
                            return true;
                        }

                        if (mFilterSearchText == string.Empty)
                        {
                            return true;
                        }

                        break;

                    case RdmModelElementTarget.SensorRootElement:
                        if (tevm.Device.ToUpper().Contains(mFilterSearchText))
                        {
                            return true;
                        }

                        if (mFilterSearchText == string.Empty)
                        {
                            return true;
                        }

                        break;

                    case RdmModelElementTarget.Subdevice:

                        if (tevm.Device.ToUpper().Contains(mFilterSearchText) ||
                            tevm.DmxAddress.ToUpper().Contains(mFilterSearchText) ||
                            tevm.Label.ToUpper().Contains(mFilterSearchText) ||
                            tevm.Manufacturer.ToUpper().Contains(mFilterSearchText) ||
                            tevm.SensorCount.ToUpper().Contains(mFilterSearchText)
                        )
                        {
                            return true;
                        }

                        if (mFilterSearchText == string.Empty)
                        {
                            return true;
                        }

                        break;

                    case RdmModelElementTarget.VirtualSubdevice:
                        if (tevm.Device.ToUpper().Contains(mFilterSearchText) ||
                            tevm.DmxAddress.ToUpper().Contains(mFilterSearchText) ||
                            tevm.Label.ToUpper().Contains(mFilterSearchText) ||
                            tevm.Manufacturer.ToUpper().Contains(mFilterSearchText) ||
                            tevm.SensorCount.ToUpper().Contains(mFilterSearchText)
                        )
                        {
                            return true;
                        }

                        if (mFilterSearchText == string.Empty)
                        {
                            return true;
                        }

                        break;
                }
            }

            // Null rows and targets outside these four, such as controller and port, fail here;
            // OnTopologyIsFiltering lets controller and port rows through before this check is
            // called.
            return false;
        }

        private void InitializeColumnViewModels()
        {
            // Each backing field is set, and then the property setter assigns it again to raise
            // PropertyChanged; all columns start visible.
            mDeviceColumn = new ColumnViewModel { IsVisible = true, Title = "Device/Sensor" };
            DeviceColumn = mDeviceColumn;

            mLabelColumn = new ColumnViewModel { IsVisible = true, Title = "Label" };
            LabelColumn = mLabelColumn;

            mManufacturerColumn = new ColumnViewModel { IsVisible = true, Title = "Hersteller" };
            ManufacturerColumn = mManufacturerColumn;

            mDmxAddressColumn = new ColumnViewModel { IsVisible = true, Title = "DMX-Adresse" };
            DmxAddressColumn = mDmxAddressColumn;

            mSensorCountColumn = new ColumnViewModel { IsVisible = true, Title = "Sensoranzahl" };
            SensorCountColumn = mSensorCountColumn;

            mPersonalityColumn = new ColumnViewModel { IsVisible = true, Title = "Personality" };
            PersonalityColumn = mPersonalityColumn;
        }

        /// <summary>
        /// Method expands the TreeViewModel
        /// </summary>
        /// <param name="tevm"></param>
        private void ExpandTopologyElementViewModel(TopologyElementViewModel tevm)
        {
            // Expands the row and refreshes the whole view so that the filter and the sort are
            // applied again.
            tevm.IsExpanded = true;
            InvokeRefreshTopologyCollectionView();
        }

        /// <summary>
        /// Method collapses the TreeViewModel
        /// </summary>
        /// <param name="tevm"></param>
        private void CollapseTopologyElementViewModel(TopologyElementViewModel tevm)
        {
            // Collapses the row and refreshes the whole view in the same way.
            tevm.IsExpanded = false;
            InvokeRefreshTopologyCollectionView();
        }

        /// <summary>
        /// Runs once per timer start, on a pool thread.
        /// </summary>
        private void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // topology tree
            UpdateTopologyElementControlModel();
        }

        #region topology 2.0

        private void UpdateTopologyElementControlModel()
        {
            // Stopping the timer first cancels any pending elapse, so a direct rebuild is not
            // followed by a second one from the timer.
            mTimer.Enabled = false;

            // The rebuild runs on a pool thread, and list changes are posted from there to the UI
            // dispatcher.
            Task.Run(OnBuildSensorControlModel);
        }

        private void InsertToObservableTopology(int index, TopologyElementViewModel entry)
        {
            // On the UI thread the row is inserted at once; the rebuild has already checked that
            // the row is missing.
            if (mUiDispatcher.CheckAccess())
            {
                lock (_observableTopologyGuardian)
                {
                    mObtervableTopologyCollection.Insert(index, entry);
                }

                return;
            }
            // From any other thread the insert is queued at Normal priority, using the index
            // computed now.
            mUiDispatcher.BeginInvoke(new Action(InsertOfUi), DispatcherPriority.Normal);
            return;

            void InsertOfUi()
            {
                // The presence check is repeated on the UI thread, so a row queued twice by
                // overlapping rebuilds is inserted only once.
                if (GetObservableTopologyIndexOf(entry) >= 0)
                {
                    return;
                }

                lock (_observableTopologyGuardian)
                {
                    mObtervableTopologyCollection.Insert(index, entry);
                }
            }
        }

        /// <summary>
        /// Removes the row with this RuntimeId, either directly on the UI thread or through a
        /// queued call; an id no longer in the list is ignored.
        /// </summary>
        private void RemoveFromObservableTopology(Guid runtimeId)
        {
            if (mUiDispatcher.CheckAccess())
            {
                var indexOf = GetObservableTopologyIndexOf(runtimeId);

                if (indexOf < 0)
                {
                    return;
                }

                lock (_observableTopologyGuardian)
                {
                    mObtervableTopologyCollection.RemoveAt(indexOf);
                }
            }
            else
            {
                // The queued call looks up the index again when it runs, because earlier queued
                // changes may have moved the row.
                mUiDispatcher.BeginInvoke(new Action(RemoveOnUi), null);
            }

            return;

            void RemoveOnUi()
            {
                var indexOf = GetObservableTopologyIndexOf(runtimeId);
                if (indexOf < 0)
                {
                    return;
                }

                lock (_observableTopologyGuardian)
                {
                    mObtervableTopologyCollection.RemoveAt(indexOf);
                }
            }
        }

        /// <summary>
        /// Linear scan under the collection lock that matches by RuntimeId, not by reference, and
        /// returns -1 when the row is absent.
        /// </summary>
        private int GetObservableTopologyIndexOf(TopologyElementViewModel item)
        {
            lock (_observableTopologyGuardian)
            {
                for (var i = 0; i < mObtervableTopologyCollection.Count; i++)
                {
                    if (item.RuntimeId.Equals(mObtervableTopologyCollection[i].RuntimeId))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same scan keyed by the id alone, used when only the RuntimeId of a row to remove is
        /// known.
        /// </summary>
        private int GetObservableTopologyIndexOf(Guid runtimeId)
        {
            lock (_observableTopologyGuardian)
            {
                for (var i = 0; i < mObtervableTopologyCollection.Count; i++)
                {
                    if (mObtervableTopologyCollection[i].RuntimeId == runtimeId)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

       
        /// <summary>
        /// Walks the dictionary depth-first with a running index and inserts each view model that
        /// is not yet listed at that index. Listed rows start in actual and are struck off as their
        /// view models are met; the ids left over are removed. Example: list [D1, S1, D2] and
        /// dictionary D1 with sensors S1 and S2 gives D1 at 0, S1 at 1, S2 inserted at 2, and D2
        /// removed.
        /// </summary>
        private void OnBuildSensorControlModel()
        {
            DoBlockMouseWheelEvents = true;

            // Snapshot of the RuntimeIds currently listed.
            var actual = new HashSet<Guid>();
            // Starts at -1 so the first row visited gets index 0.
            var index = -1;

            // The snapshot is taken under the collection lock, which is released before the
            // dictionary lock is taken.
            lock (_observableTopologyGuardian)
            {
                foreach (var item in mObtervableTopologyCollection)
                {
                    actual.Add(item.RuntimeId);
                }
            }

            // The dictionary lock is held for the whole walk, so no element is added or removed
            // during the pass; each index search takes the collection lock inside it.
            lock (_topologyGuardian)
            {
                foreach (var item in mTopologyElementDictionary.Values)
                {
                    index += 1;

                    // A row found by RuntimeId stays where it is; its position in the list is not
                    // compared with the walk index.
                    if (GetObservableTopologyIndexOf(item) < 0)
                    {
                        InsertToObservableTopology(index, item);
                    }
                    else
                    {
                        actual.Remove(item.RuntimeId);
                    }

                    foreach (var item1 in item.Children.Values)
                    {
                        index += 1;
                        if (GetObservableTopologyIndexOf(item1) < 0)
                        {
                            InsertToObservableTopology(index, item1);
                        }
                        else
                        {
                            actual.Remove(item1.RuntimeId);
                        }

                        foreach (var item2 in item1.Children.Values)
                        {
                            index += 1;
                            if (GetObservableTopologyIndexOf(item2) < 0)
                            {
                                InsertToObservableTopology(index, item2);
                            }
                            else
                            {
                                actual.Remove(item2.RuntimeId);
                            }

                            // Virtual subdevices; Children is enumerated here as key-value pairs,
                            // hence the .Value.
                            foreach (var item3 in item2.Children)
                            {
                                index += 1;
                                if (GetObservableTopologyIndexOf(item3.Value) < 0)
                                {
                                    InsertToObservableTopology(index, item3.Value);
                                }
                                else
                                {
                                    actual.Remove(item3.Value.RuntimeId);
                                }
                            }
                        }
                    }
                }

                // Ids left over have no view model in the dictionary; each removal runs directly
                // or is queued to the UI thread.
                foreach (var id in actual)
                {
                    RemoveFromObservableTopology(id);
                }

                // Lowered inside the lock after the removals are issued; queued UI changes may
                // still be pending when the flag clears.
                DoBlockMouseWheelEvents = false;
            }
        }
        #endregion
        #endregion
    }
}
