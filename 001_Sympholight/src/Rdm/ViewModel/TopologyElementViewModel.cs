/*
 * Presents one node of an RDM topology tree (controller, port, device or subdevice) to a WPF tree
 * grid and keeps its display columns in step with the runtime model. The constructor subscribes to
 * the runtime model's attribute, element and topology events, to the wrapped element's
 * PropertyChanged and to the grid's PropertyChanged; Dispose must run to detach all of them and,
 * recursively, every child. Incoming changes are mapped onto column properties, and changes to
 * sort-relevant columns rebuild a bracketed path string from the root down, which the grid can
 * sort by. The status text is recomputed through the dispatcher at idle priority and the refresh
 * is then passed on to each ancestor in turn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using Torverex.Contracts.Internal.Rdm.NetFramework;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Interfaces.Rdm;
using System.Windows.Threading;
using Torverex.Contracts.Internal.Rdm.Enum;

namespace Sympholight.Rdm.ViewModel
{
    /// <summary>
    /// One tree-grid row; children are created elsewhere and attached with TryAddChild, while the
    /// parent link is fixed by this constructor.
    /// </summary>
    public class TopologyElementViewModel : ViewModelBase, IDisposable
    {

        #region Fields
        /// <summary>
        /// Guards _childs; every read or write of the child dictionary in this class takes it, and
        /// Children hands out a copy taken under it.
        /// </summary>
        readonly object _dictionaryLock = new object();

        private readonly IRdmRunTimeModel _rdmRunTimeModel;
        private readonly SympholightRdmManager _sympholightRdmManager;

        /// <summary>
        /// Children keyed by element id; duplicate keys are rejected by the TryAddChild overloads
        /// rather than replaced.
        /// </summary>
        private readonly Dictionary<RdmModelElementId, TopologyElementViewModel> _childs =
            new Dictionary<RdmModelElementId, TopologyElementViewModel>();

        /// <summary>
        /// Fixed at construction for device root and port targets; the text column getters then
        /// turn a null backing value into "" for these nodes only, and pass null through for any
        /// other node.
        /// </summary>
        private readonly bool _isRdmDevice;

        /// <summary>
        /// A fresh Guid per instance, independent of NodeId, so two view models for the same
        /// element still differ.
        /// </summary>
        public readonly Guid RuntimeId;

        private string _statusString;

        private string _device = string.Empty;
        private string _label = string.Empty;
        private string _manufacturer = string.Empty;

        private string _dmxAddress = string.Empty;
        /// <summary>
        /// Starts at ushort.MaxValue so a node with no known address gets the largest five-digit
        /// path key "65535" and comes after nodes with an address.
        /// </summary>
        private ushort _dmxAddressSort;

        private string _sensorCount = string.Empty;
        private ushort _sensorCountSort;

        private string _personality = string.Empty;

        private TopologyElementViewModel _parent;
        private bool _disposed;
        private bool _isExpanded;
        private bool _hasChilds;
        private bool _isInitialDiscovered;
        private string _topologyPath = string.Empty;
        private readonly RdmTreeGridViewModel _rdmTreeGridViewModel;
        private readonly RdmTopologyElement _topologyElement;
        /// <summary>
        /// Tree depth: the root keeps 0 and each child gets its parent's Level plus one when Parent
        /// is assigned.
        /// </summary>
        private int _level;
        private readonly UInt64 _id;
        /// <summary>
        /// Backing delegate for the explicit add/remove accessors of
        /// DeleteTopologyElementRequestedEventHandler.
        /// </summary>
        private EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<RdmTopologyElement>> _deleteTopologyElementRequestedEventHandler;
        /// <summary>
        /// Shared by all instances; each constructor takes the current value and increments it, so
        /// every node gets its own NodeId for its path segment.
        /// </summary>
        private static UInt64 _nextNodeId = 0;
        /// <summary>
        /// The personality count read from a DmxPersonalities element; GetAndSetPersonality only
        /// acts when derivedPersonalityIndex has caught up with it.
        /// </summary>
        private int personalityIndex;
        /// <summary>
        /// Counts PersonalityDescription elements seen so far, capped at personalityIndex; both
        /// counters start at 0, so personality attributes resolve at once until a DmxPersonalities
        /// element sets a count.
        /// </summary>
        private int derivedPersonalityIndex;

        #endregion

        #region ctor
        /// <summary>
        /// Order matters: sort keys start at their maximum before any path is built, and
        /// _isRdmDevice is set before the first refresh is queued.
        /// </summary>
        public TopologyElementViewModel(RdmTreeGridViewModel rdmTreeGridViewModel, TopologyElementViewModel parent,
            RdmTopologyElement topologyElement, IRdmRunTimeModel rdmRunTimeModel,
            SympholightRdmManager sympholightRdmManager)
        {
            _rdmTreeGridViewModel = rdmTreeGridViewModel;
            _topologyElement = topologyElement;

            RuntimeId = Guid.NewGuid();

            // Post-increment: the first node ever created gets NodeId 0.
            _id = _nextNodeId++;
            _rdmRunTimeModel = rdmRunTimeModel;
            _sympholightRdmManager = sympholightRdmManager;

            _dmxAddressSort = ushort.MaxValue;
            _sensorCountSort = ushort.MaxValue;

            Parent = parent;//important to be set before calling UpdateTopologyPath()

            // Each subscription here is undone in Dispose; while subscribed, the runtime model
            // holds a reference to this view model and keeps calling its handlers.
            _rdmRunTimeModel.RdmAttributeChanged += OnRdmAttributeChanged;
            _rdmRunTimeModel.RdmElementChanged += OnRdmElementChanged;
            _rdmRunTimeModel.TopologyElementChanged += OnRdmTopologyElementChanged;

            TopologyElement.PropertyChanged += OnTopologyElementPropertyChanged;

            _isRdmDevice =
            (topologyElement.Id.TargetModelElement == RdmModelElementTarget.DeviceRootElement ||
             topologyElement.Id.TargetModelElement == RdmModelElementTarget.Port);

            UpdateTopologyPath();
            // Queues the first status computation on the dispatcher; without a WPF Application
            // nothing is queued.
            OnRefreshViewModels();

            // Lets this node rebuild its own path when the grid's primary sort column changes;
            // every node subscribes, so no recursion is needed there.
            _rdmTreeGridViewModel.PropertyChanged += OnRdmTreeGridPropertyChanged;

            // Only controller and port nodes get this one-shot 500 ms timer, which computes the
            // status once more after construction.
            if (CanStartRdm)
            {
                Timer delayTimer = new Timer(500);
                delayTimer.Elapsed += (sender, e) =>
                {
                    // The timer disposes itself inside its own Elapsed handler; with AutoReset
                    // false it fires only once, so nothing else keeps a reference to it.
                    delayTimer.Dispose();
                    StatusString = GetNewStatusSring();
                };
                delayTimer.AutoReset = false;
                delayTimer.Start();
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Repeated calls do nothing after the first. Children are disposed and cleared under the
        /// lock before this node unhooks its own handlers; Parent is nulled, but Level keeps its
        /// last value because the setter only updates it for a non-null parent.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                lock (_dictionaryLock)
                {
                    foreach (var child in _childs.Values)
                    {
                        child.Dispose();
                    }

                    _childs.Clear();
                }

                _rdmTreeGridViewModel.PropertyChanged -= OnRdmTreeGridPropertyChanged;

                _rdmRunTimeModel.RdmAttributeChanged -= OnRdmAttributeChanged;
                _rdmRunTimeModel.RdmElementChanged -= OnRdmElementChanged;
                _rdmRunTimeModel.TopologyElementChanged -= OnRdmTopologyElementChanged;

                TopologyElement.PropertyChanged -= OnTopologyElementPropertyChanged;

                Parent = null;
            }
        }
        #endregion

        #region public Implementation

        public RdmTreeColumn PrimarySortColumn
        {
            get { return _rdmTreeGridViewModel.PrimarySortColumn; }
        }

        public bool IsParentExpanded
        {
            // A root node has no parent and reports false.
            get { return _parent != null ? _parent.IsExpanded : false; }
        }

        /// <summary>
        /// Kept in step by the add, remove and clear methods; PropertyChanged is raised only when
        /// the value flips.
        /// </summary>
        public bool HasChildren
        {
            get { return _hasChilds; }
            set
            {
                if (_hasChilds == value)
                    return;
                _hasChilds = value;
                OnPropertyChanged(nameof(HasChildren));
            }
        }

        public RdmTopologyElement TopologyElement
        {
            get { return _topologyElement; }
        }

        /// <summary>
        /// Level is computed only at assignment, so a later change to the parent's Level is not
        /// carried down to this node.
        /// </summary>
        public TopologyElementViewModel Parent
        {
            get { return _parent; }
            private set
            {
                _parent = value;
                if (_parent != null)
                    Level = _parent.Level + 1;
            }
        }

        /// <summary>
        /// Returns a snapshot copied under the lock: callers can enumerate it without holding the
        /// lock, and later adds or removals do not show up in it.
        /// </summary>
        public ReadOnlyDictionary<RdmModelElementId, TopologyElementViewModel> Children
        {
            get
            {
                lock (_dictionaryLock)
                {
                    return new ReadOnlyDictionary<RdmModelElementId, TopologyElementViewModel>(
                        new Dictionary<RdmModelElementId, TopologyElementViewModel>(_childs));
                }
            }
        }

        public RdmModelElementId TopologyElementId
        {
            get { return TopologyElement.Id; }
        }

        /// <summary>
        /// Public setter with no change notification; Parent is the only place in this class that
        /// assigns it.
        /// </summary>
        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// When expanding while the grid's ExpandOnlySingleChildList is set, other lists are
        /// collapsed first and then this node is expanded; collapsing never touches other nodes.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;

                if (value && _rdmTreeGridViewModel.ExpandOnlySingleChildList)
                    CollapseListExceptThis();

                _isExpanded = value;

                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public string TopologyPath
        {
            get { return _topologyPath; }
            set
            {
                if (_topologyPath != value)
                {
                    _topologyPath = value;
                    OnPropertyChanged(nameof(TopologyPath));
                }
            }
        }

        #region Columns

        /// <summary>
        /// The same test as _isRdmDevice, but evaluated on every get from the current element id.
        /// </summary>
        public bool IsRdmFixture
        {
            get { return (TopologyElementId.TargetModelElement == RdmModelElementTarget.DeviceRootElement) || (TopologyElementId.TargetModelElement == RdmModelElementTarget.Port); }
        }

        public bool IsConnected
        {
            get { return TopologyElement.IsConnected; }
        }

        /// <summary>
        /// True for controller and port nodes whatever their RDM state; it only says the node can
        /// carry an RDM switch.
        /// </summary>
        public bool CanStartRdm
        {
            get { return IsNodeRdmEnabled(TopologyElement.Id); }
        }

        /// <summary>
        /// Set from the one-shot constructor timer and from RefreshViewModels; notifies only on an
        /// actual change.
        /// </summary>
        public string StatusString
        {
            get { return _statusString; }
            private set
            {
                if (_statusString != value)
                {
                    _statusString = value;
                    OnPropertyChanged(nameof(StatusString));
                }
            }
        }

        public bool IsPatched
        {
            get { return TopologyElement.IsPatched; }
        }

        public RdmFilterStatusType Status
        {
            get { return TopologyElement.Status; }
        }

        /// <summary>
        /// A set switches RDM in the show through the core: on each port of a controller, or on
        /// the port; the core's discovery follows, and the status shown is refreshed.
        /// </summary>
        public bool IsRdmEnabled
        {
            // Controllers and ports ask the manager; device roots and subdevices inherit from
            // their port or controller ancestor through IsRdmNodeEnabled.
            get { return IsRdmNodeEnabled(TopologyElement); }
            set
            {
                var id = TopologyElement.Id;
                // Device roots and subdevices, and ports whose PortId is null, reach no manager
                // call at all.
                if (id.TargetModelElement == RdmModelElementTarget.Controller)
                    _sympholightRdmManager.SetControllerRdmStatus(id.ControllerGuid, value);
                else if (id.TargetModelElement == RdmModelElementTarget.Port && id.PortId != null)
                    _sympholightRdmManager.SetPortRdmStatus(id.ControllerGuid, (int)id.PortId.Value, value);
                // The refresh is queued whatever the target, so for other nodes a set only
                // re-reads the current status.
                OnRefreshViewModels();
            }
        }


        /// <summary>
        /// Always rebuilds the path, unlike the other columns, because Device is the segment text
        /// for controllers, the Topology column and the fallback case; the guard compares against
        /// the normalized getter value.
        /// </summary>
        public string Device
        {
            get { return (string.IsNullOrEmpty(_device) && _isRdmDevice) ? "" : _device; }
            set
            {
                if (Device == value)
                    return;
                _device = value;

                UpdateTopologyPath();
                UpdateTopologyPathInChilds();
                OnPropertyChanged(nameof(Device));
            }
        }

        /// <summary>
        /// The path is rebuilt only while Label is the primary sort column, since otherwise no path
        /// segment uses it.
        /// </summary>
        public string Label
        {
            get { return (string.IsNullOrEmpty(_label) && _isRdmDevice) ? "" : _label; }
            set
            {
                if (Label == value)
                    return;
                _label = value;
                if (_rdmTreeGridViewModel.PrimarySortColumn == RdmTreeColumn.Label)
                {
                    UpdateTopologyPath();
                    UpdateTopologyPathInChilds();
                }
                OnPropertyChanged(nameof(Label));
            }
        }

        public string Manufacturer
        {
            get { return (string.IsNullOrEmpty(_manufacturer) && _isRdmDevice) ? "" : _manufacturer; }
            set
            {
                if (_manufacturer == value)
                    return;
                _manufacturer = value;
                if (_rdmTreeGridViewModel.PrimarySortColumn == RdmTreeColumn.Manufacturer)
                {
                    UpdateTopologyPath();
                    UpdateTopologyPathInChilds();
                }
                OnPropertyChanged(nameof(Manufacturer));
            }
        }

        /// <summary>
        /// Display text only, such as "10 (15)"; sorting uses DmxAddressSort, so this setter never
        /// touches the path.
        /// </summary>
        public string DmxAddress
        {
            get { return (string.IsNullOrEmpty(_dmxAddress) && _isRdmDevice) ? "" : _dmxAddress; }
            set
            {
                if (_dmxAddress == value)
                    return;
                _dmxAddress = value;
                OnPropertyChanged(nameof(DmxAddress));
            }
        }

        public string SensorCount
        {
            get { return (string.IsNullOrEmpty(_sensorCount) && _isRdmDevice) ? "" : _sensorCount; }
            set
            {
                if (_sensorCount == value)
                    return;
                _sensorCount = value;
                OnPropertyChanged(nameof(SensorCount));
            }
        }

        public string Personality
        {
            get { return (string.IsNullOrEmpty(_personality) && _isRdmDevice) ? "" : _personality; }
            set
            {
                if (_personality == value)
                    return;
                _personality = value;
                if (_rdmTreeGridViewModel.PrimarySortColumn == RdmTreeColumn.Personality)
                {
                    UpdateTopologyPath();
                    UpdateTopologyPathInChilds();
                }
                OnPropertyChanged(nameof(Personality));
            }
        }

        /// <summary>
        /// Becomes true once the element reports IsCurrentlyDiscovered going false and never
        /// reverts in this class; the change queues a status refresh that can turn "Waiting" into
        /// "Online".
        /// </summary>
        public bool IsInitialDiscovered
        {
            get { return _isInitialDiscovered; }
            private set
            {
                if (_isInitialDiscovered == value)
                    return;
                _isInitialDiscovered = value;
                OnRefreshViewModels();
            }
        }

        /// <summary>
        /// Numeric sort key written as five digits into the path; the path is rebuilt here only
        /// when DmxAddress is the primary sort column.
        /// </summary>
        public ushort DmxAddressSort
        {
            get { return _dmxAddressSort; }
            set
            {
                if (_dmxAddressSort == value)
                    return;
                _dmxAddressSort = value;
                if (_rdmTreeGridViewModel.PrimarySortColumn == RdmTreeColumn.DmxAddress)
                {
                    UpdateTopologyPath();
                    UpdateTopologyPathInChilds();
                }
                OnPropertyChanged(nameof(DmxAddressSort));
            }
        }

        public ushort SensorCountSort
        {
            get { return _sensorCountSort; }
            set
            {
                if (_sensorCountSort == value)
                    return;
                _sensorCountSort = value;
                if (_rdmTreeGridViewModel.PrimarySortColumn == RdmTreeColumn.SensorCount)
                {
                    UpdateTopologyPath();
                    UpdateTopologyPathInChilds();
                }
                OnPropertyChanged(nameof(SensorCountSort));
            }
        }

        /// <summary>
        /// Process-wide unique counter value from _nextNodeId, appended to every path segment of
        /// this node.
        /// </summary>
        public UInt64 NodeId
        {
            get { return _id; }
        }
        #endregion

        #endregion


        /// <summary>
        /// Raised only by DeleteLostDevice; removing the element is left to subscribers.
        /// </summary>
        public event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<RdmTopologyElement>>
            DeleteTopologyElementRequestedEventHandler
        {
            add { _deleteTopologyElementRequestedEventHandler += value; }
            remove { _deleteTopologyElementRequestedEventHandler -= value; }
        }

        /// <summary>
        /// levels counts the tree levels to change, including this one; a negative value means no
        /// limit and is passed down as -1. Example: levels 2 sets this node and its children, and
        /// the grandchildren receive 0 and return at once.
        /// </summary>
        public void ExpandCollapseRc(int levels, bool doExpand)
        {
            if (levels == 0)
                return;

            IsExpanded = doExpand;

            lock (_dictionaryLock)
            {
                foreach (var vmChild in _childs)
                {
                    vmChild.Value.ExpandCollapseRc(levels < 0 ? -1 : (levels - 1), doExpand);
                }
            }
        }

        /// <summary>
        /// Walks up the parents and returns true at the first collapsed ancestor; a root node
        /// returns false.
        /// </summary>
        public bool IsAnyParentCollapsed()
        {
            if (Parent == null)
                return false;
            else
            {
                if (!Parent.IsExpanded)
                    return true;
                else
                    return Parent.IsAnyParentCollapsed();
            }
        }

        /// <summary>
        /// Keys by the pair's Key, which need not equal the value's own element id. A duplicate key
        /// returns false and keeps the existing child; the child's Parent is not changed here.
        /// </summary>
        public bool TryAddChild(KeyValuePair<RdmModelElementId, TopologyElementViewModel> child)
        {
            lock (_dictionaryLock)
            {
                if (!_childs.ContainsKey(child.Key))
                {
                    _childs.Add(child.Key, child.Value);
                    HasChildren = _childs.Count > 0;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Same rule as the other overloads: false on a duplicate key, and the first child added
        /// sets HasChildren.
        /// </summary>
        public bool TryAddChild(RdmModelElementId key, TopologyElementViewModel value)
        {
            lock (_dictionaryLock)
            {
                if (!_childs.ContainsKey(key))
                {
                    _childs.Add(key, value);
                    HasChildren = _childs.Count > 0;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Keys the child by its own TopologyElementId, so the key always matches the child's
        /// element.
        /// </summary>
        public bool TryAddChild(TopologyElementViewModel vm)
        {
            lock (_dictionaryLock)
            {
                if (!_childs.ContainsKey(vm.TopologyElementId))
                {
                    _childs.Add(vm.TopologyElementId, vm);
                    HasChildren = _childs.Count > 0;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// The removed child is disposed before it leaves the dictionary, which also disposes its
        /// whole subtree; an unknown id returns false without any change.
        /// </summary>
        public bool TryRemoveChild(RdmModelElementId id)
        {
            lock (_dictionaryLock)
            {
                if (_childs.TryGetValue(id, out var vm))
                {
                    vm.Dispose();

                    _childs.Remove(id);
                    HasChildren = _childs.Count > 0;
                    return true;
                }
            }

            return false;
        }

        public void ClearChilds()
        {
            lock (_dictionaryLock)
            {
                // Like TryRemoveChild, clearing disposes the children, so they no longer stay
                // subscribed to the model events.
                foreach (var child in _childs.Values)
                {
                    child.Dispose();
                }

                _childs?.Clear();

                // After clearing, the count is 0, so HasChildren becomes false and notifies if it
                // was true.
                this.HasChildren = _childs?.Count > 0;
            }
        }

        /// <summary>
        /// Acts only for device root or port nodes whose element is no longer connected; it raises
        /// the delete request with this view model as sender.
        /// </summary>
        public void DeleteLostDevice()
        {
            if (!IsConnected && IsRdmFixture)
                OnDeleteTopologyElementRequested(this, TopologyElement);
        }

        /// <summary>
        /// Rebuilds only this node's path; descendants need UpdateTopologyPathInChilds, since every
        /// segment below embeds this one.
        /// </summary>
        public void UpdateTopologyPath()
        {
            TopologyPath = GetTopologyPath(PrimarySortColumn);
        }

        #region private
        /// <summary>
        /// Returns at once; RefreshViewModels runs later at ApplicationIdle and queues the parent's
        /// refresh in turn, so a refresh climbs to the root one dispatcher pass per level.
        /// </summary>
        internal void OnRefreshViewModels()
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(RefreshViewModels,
                    DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Reacts only to PrimarySortColumn; other grid property changes are ignored.
        /// </summary>
        private void OnRdmTreeGridPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PrimarySortColumn))
                UpdateTopologyPath();
        }

        /// <summary>
        /// Collapses every expanded child of this node except the given one, working on the
        /// Children snapshot.
        /// </summary>
        private void CollapseListExceptThis(TopologyElementViewModel except)
        {
            if (except == null)
                return;

            lock (_dictionaryLock)
            {
                foreach (var child in Children)
                {
                    if (child.Value != except && child.Value.IsExpanded)
                        child.Value.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Climbs one level per call: for node N under P under G, P collapses N's siblings, then G
        /// collapses P's siblings, and so on. It stops once the parent has no parent, so top-level
        /// nodes and the ancestors themselves are left as they are.
        /// </summary>
        private void CollapseParentListsExcept(TopologyElementViewModel except)
        {
            if (_parent == null || except == null)
                return;

            _parent.CollapseListExceptThis(except);

            if (_parent.Parent != null)
                _parent.CollapseParentListsExcept(except.Parent);
        }

        /// <summary>
        /// Only a root node hands over to the grid, which collapses the other device nodes; a
        /// non-root node is handled through its own ancestor chain.
        /// </summary>
        private void CollapseListExceptThis()
        {
            CollapseParentListsExcept(this);
            if (_parent != null)
                _parent?.CollapseListExceptThis(this);
            else
                _rdmTreeGridViewModel.CollapseAllDeviceNodesExpect(this);

        }

        /// <summary>
        /// Depth-first over every descendant; each one rebuilds its whole path from the root, so
        /// work grows with both subtree size and depth.
        /// </summary>
        private void UpdateTopologyPathInChilds()
        {
            lock (_dictionaryLock)
            {
                foreach (var child in _childs.Values)
                {
                    child.UpdateTopologyPath();
                    child.UpdateTopologyPathInChilds();
                }
            }
        }

        /// <summary>
        /// Recurses to the root with the same column at every level. Example: controller "Ctl" with
        /// NodeId 3 and its port 1 with NodeId 7 give "[Ctl\3]\[Port1\7]".
        /// </summary>
        private string GetTopologyPath(RdmTreeColumn nodeColumn)
        {
            var path = _parent != null ? _parent.GetTopologyPath(nodeColumn) + "\\" : "";
            path += string.Format("[{0}]", GetTopologyPathElement(nodeColumn));
            return path;
        }

        /// <summary>
        /// Controllers use Device and ports use "Port" plus the port id, whatever the column;
        /// device roots and subdevices follow the sort column. Other targets, and columns not
        /// listed, fall back to Device.
        /// </summary>
        private string GetTopologyPathElement(RdmTreeColumn nodeColumn)
        {
            switch (TopologyElement.Id.TargetModelElement)
            {
                case RdmModelElementTarget.Controller:
                    return TopologyPathSubFilter(Device);
                case RdmModelElementTarget.Port:
                    return TopologyPathSubFilter($"Port{TopologyElement.Id.PortId}");
                case RdmModelElementTarget.DeviceRootElement:
                case RdmModelElementTarget.Subdevice:
                    {
                        switch (nodeColumn)
                        {
                            case RdmTreeColumn.Topology:
                                return TopologyPathSubFilter(Device);
                            case RdmTreeColumn.Label:
                                return TopologyPathSubFilter(Label);
                            case RdmTreeColumn.Manufacturer:
                                return TopologyPathSubFilter(Manufacturer);
                            case RdmTreeColumn.DmxAddress:
                                // Zero-padding to five digits keeps text order equal to numeric
                                // order; the ushort maximum 65535 still fits.
                                return TopologyPathSubFilter(DmxAddressSort.ToString("00000"));
                            case RdmTreeColumn.SensorCount:
                                return TopologyPathSubFilter(SensorCountSort.ToString("00000"));
                            case RdmTreeColumn.Personality:
                                return TopologyPathSubFilter(Personality);
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }

            return TopologyPathSubFilter(Device);
        }

        /// <summary>
        /// Appending NodeId keeps segments distinct when two siblings share the same text, such as
        /// two unnamed devices.
        /// </summary>
        private string TopologyPathSubFilter(string subPath)
        {
            return subPath + @"\" + NodeId.ToString();
        }

        private void OnDeleteTopologyElementRequested(object sender, RdmTopologyElement topologyElement)
        {
            _deleteTopologyElementRequestedEventHandler?.Invoke(sender, new Torverex.Contracts.Internal.Common.ValueEventArgs<RdmTopologyElement>(topologyElement));
        }

        /// <summary>
        /// Events whose sender is not this node's element are ignored. Every property change of the
        /// element is re-raised as this view model's own, so pass-through properties such as
        /// IsConnected, IsPatched and Status update in bindings; three of them also queue a status
        /// refresh.
        /// </summary>
        private void OnTopologyElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == TopologyElement)
            {
                if (e.PropertyName == "IsCurrentlyDiscovered" ||
                    e.PropertyName == "IsConnected" ||
                    e.PropertyName == "Status")
                {
                    // The end of discovery, shown by IsCurrentlyDiscovered turning false, marks
                    // the first discovery as done.
                    if (e.PropertyName == "IsCurrentlyDiscovered" && !TopologyElement.IsCurrentlyDiscovered)
                    {
                        IsInitialDiscovered = true;
                    }

                    OnRefreshViewModels();
                }

                OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Only the removal of a device root element counts, and only if this node's id descends
        /// from it; the response is a status refresh, not removal of this node.
        /// </summary>
        private void OnRdmTopologyElementChanged(object sender, RdmModelTopologyElementChangedEventArgs e)
        {
            if (e.EventType == RdmModelEventType.Removed)
            {
                if (e.ModelElementId.TargetModelElement == RdmModelElementTarget.DeviceRootElement)
                {
                    if (this.TopologyElementId.IsDescendantFrom(e.ModelElementId))
                        OnRefreshViewModels();
                }
            }
        }

        /// <summary>
        /// Events outside this element are dropped. The element and its attribute are read on the
        /// raising thread, and the column setters then run through the WPF dispatcher; with no
        /// Application or dispatcher the update is dropped.
        /// </summary>
        private void OnRdmElementChanged(object sender, RdmModelElementChangedEventArgs e)
        {
            if (e.IsChildOf(TopologyElement))
            {
                var element = e.ModelElement;
                // The attribute named by the element's own identifier may be null. In the
                // non-removal branch a non-null attribute selects the name branches, while null
                // leads to the DmxPersonalities and PersonalityDescription branches.
                var attr = element.GetAttribute(element.Identifier);

                System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    switch (e.EventType)
                    {
                        case RdmModelEventType.Removed:
                            {
                                if (element.Identifier == RdmStaticDefs.DeviceName)
                                {
                                    Device = string.Empty;
                                }
                                else if (element.Identifier == RdmStaticDefs.PortName)
                                {
                                    Device = string.Empty;
                                }
                                else if (element.Identifier == RdmStaticDefs.Dev_DeviceLabel)
                                {
                                    Device = string.Empty;
                                }
                                else if (element.Identifier == RdmStaticDefs.DeviceLabel)
                                {
                                    Label = attr?.GetTextValue();
                                }
                                else if (element.Identifier == RdmStaticDefs.NameOfManufacturer)
                                {
                                    Manufacturer = attr?.GetTextValue();
                                }
                                else if (element.Identifier == RdmStaticDefs.Personality)
                                {
                                    Personality = string.Empty;
                                }
                                else if (element.Identifier == "DmxPersonalities")
                                {
                                    // Address and sensor columns are recomputed from whatever
                                    // attributes the element still holds, and both personality
                                    // counters return to 0, so descriptions are counted afresh
                                    // afterwards.
                                    DmxAddressSort = GetDmxAddressSort(element.GetAttribute(RdmStaticDefs.DmxStartAddress));
                                    DmxAddress = GetDmxAddress(element.GetAttribute(RdmStaticDefs.DmxStartAddress), element.GetAttribute("DMXFootprint"));
                                    SensorCount = element.GetAttribute(RdmStaticDefs.SensorCount)?.GetTextValue();
                                    SensorCountSort = GetSensorCountSort(element.GetAttribute(RdmStaticDefs.SensorCount));
                                    personalityIndex = 0;
                                    derivedPersonalityIndex = 0;
                                }
                            }
                            break;
                        default:
                            {
                                if (attr != null)
                                {
                                    if (element.Identifier == RdmStaticDefs.DeviceName)
                                    {
                                        Device = attr.GetTextValue();
                                    }
                                    else if (element.Identifier == RdmStaticDefs.PortName)
                                    {
                                        Device = attr.GetTextValue();
                                    }
                                    else if (element.Identifier == RdmStaticDefs.Dev_DeviceLabel)
                                    {
                                        Device = GetDevice(e.ModelElementId);
                                    }
                                    else if (element.Identifier == RdmStaticDefs.DeviceLabel)
                                    {
                                        Label = attr.GetTextValue();
                                    }
                                    else if (element.Identifier == RdmStaticDefs.NameOfManufacturer)
                                    {
                                        Manufacturer = attr.GetTextValue();
                                    }
                                }
                                else if (element.Identifier == "DmxPersonalities")
                                {
                                    DmxAddressSort = GetDmxAddressSort(element.GetAttribute(RdmStaticDefs.DmxStartAddress));
                                    DmxAddress = GetDmxAddress(element.GetAttribute(RdmStaticDefs.DmxStartAddress), element.GetAttribute("DMXFootprint"));
                                    SensorCount = element.GetAttribute(RdmStaticDefs.SensorCount)?.GetTextValue();
                                    SensorCountSort = GetSensorCountSort(element.GetAttribute(RdmStaticDefs.SensorCount));
                                    // The personality count becomes the target for
                                    // derivedPersonalityIndex; a missing attribute or null value
                                    // leaves the previous target in place.
                                    var personalityCountAttr = element.GetAttribute(RdmStaticDefs.DmxPersonalityCount);
                                    if (personalityCountAttr != null)
                                    {
                                        var personalityCount = personalityCountAttr.GetCurrentValue();
                                        if (personalityCount != null)
                                            personalityIndex = Convert.ToInt32(personalityCount);
                                    }
                                }
                                else if (element.Identifier.StartsWith(RdmStaticDefs.PersonalityDescription, StringComparison.Ordinal) &&
                                         derivedPersonalityIndex < personalityIndex)
                                {
                                    derivedPersonalityIndex++;
                                    GetAndSetPersonality(element.Parent.GetElement("DmxPersonalities")?.GetAttribute(RdmStaticDefs.DmxPersonalityDescription));
                                }
                            }
                            break;
                    }
                });
            }
        }

        // Event-handler to initial load information from dependencies
        private void OnRdmAttributeChanged(object sender, RdmModelAttributeChangedEventArgs e)
        {
            // Unlike OnRdmElementChanged, this handler sets the columns directly on the raising
            // thread, with no dispatcher.
            var attr = e.ModelElement;

            if (e.IsChildOf(TopologyElement))
            {
                switch (e.EventType)
                {
                    case RdmModelEventType.Removed:
                        {
                            if (attr.Identifier == RdmStaticDefs.DeviceName)
                            {
                                Device = string.Empty;
                            }
                            else if (attr.Identifier == RdmStaticDefs.PortName)
                            {
                                Device = string.Empty;
                            }
                            else if (attr.Identifier == RdmStaticDefs.Dev_DeviceLabel)
                            {
                                Device = string.Empty;
                            }
                            else if (attr.Identifier == RdmStaticDefs.DeviceLabel)
                            {
                                Label = string.Empty;
                            }
                            else if (attr.Identifier == RdmStaticDefs.NameOfManufacturer)
                            {
                                Manufacturer = string.Empty;
                            }
                            else if (attr.Identifier == RdmStaticDefs.DMXAddress)
                            {
                                DmxAddress = string.Empty;
                                // Returning the sort keys to ushort.MaxValue puts the node back
                                // among those without a value.
                                DmxAddressSort = ushort.MaxValue;
                            }
                            else if (attr.Identifier == RdmStaticDefs.SensorCount)
                            {
                                SensorCount = string.Empty;
                                SensorCountSort = ushort.MaxValue;
                            }
                            else if (attr.Identifier == RdmStaticDefs.Personality)
                            {
                                Personality = string.Empty;
                            }
                        }
                        break;
                    default:
                        {
                            if (attr.Identifier == RdmStaticDefs.DeviceName)
                            {
                                Device = attr.GetTextValue();
                            }
                            else if (attr.Identifier == RdmStaticDefs.PortName)
                            {
                                Device = attr.GetTextValue();
                            }
                            else if (attr.Identifier == RdmStaticDefs.Dev_DeviceLabel)
                            {
                                // The Device text comes from the changed element's id through
                                // GetDevice, not from the attribute text.
                                Device = GetDevice(e.ModelElementId);
                            }
                            else if (attr.Identifier == RdmStaticDefs.DeviceLabel)
                            {
                                Label = attr.GetTextValue();
                            }
                            else if (attr.Identifier == RdmStaticDefs.NameOfManufacturer)
                            {
                                Manufacturer = attr.GetTextValue();
                            }
                            else if (attr.Identifier == RdmStaticDefs.DMXAddress)
                            {
                                // The address text gains an end address when a footprint greater
                                // than 1 is found two levels up from the attribute.
                                DmxAddress = GetDmxAddress(attr);
                                DmxAddressSort = GetDmxAddressSort(attr);
                            }
                            else if (attr.Identifier == RdmStaticDefs.SensorCount)
                            {
                                SensorCount = attr.GetTextValue();
                                SensorCountSort = GetSensorCountSort(attr);
                            }
                            else if (attr.Identifier == RdmStaticDefs.Personality)
                            {
                                // The Personality value is looked up as a description name, and
                                // only while the two personality counters are equal.
                                GetAndSetPersonality(attr);
                            }
                            else if (attr.Identifier == RdmStaticDefs.DmxPersonalityDescription)
                            {
                                GetAndSetPersonality(attr);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only a ushort attribute counts, and its value plus one is returned. Example: address 1
        /// gives key 2, written "00002" in the path; any other input gives ushort.MaxValue.
        /// </summary>
        private ushort GetDmxAddressSort(RdmAttributeBase attr)
        {
            var attrNew = attr as RdmAttribute<ushort>;
            if (attrNew != null)
                return (ushort)(attrNew.Value + 1);
            return ushort.MaxValue;
        }

        /// <summary>
        /// A byte attribute gives its value plus one, from 1 to 256 with no wrap, so even 0 sensors
        /// comes before the MaxValue used for unknown.
        /// </summary>
        private ushort GetSensorCountSort(RdmAttributeBase attr)
        {
            var attrNew = attr as RdmAttribute<byte>;
            if (attrNew != null)
                return (ushort)(attrNew.Value + 1);
            return ushort.MaxValue;
        }
        private ushort getTotalSensorCount(RdmAttributeBase attr)
        {
            var attrNew = attr as RdmAttribute<byte>;
            if (attrNew != null)
                return attrNew.Value;
            return ushort.MaxValue;
        }

        /// <summary>
        /// Does nothing until derivedPersonalityIndex equals personalityIndex. A byte attribute's
        /// value n selects the element "&lt;PersonalityDescription&gt;_n" under the attribute's
        /// grandparent, and its Dev_Description text becomes Personality; any other attribute type,
        /// a missing parent or a missing description clears it.
        /// </summary>
        private void GetAndSetPersonality(RdmAttributeBase attr)
        {
            if (derivedPersonalityIndex != this.personalityIndex)
            {
                return;
            }
            var personalityIndex = attr as RdmAttribute<byte>;
            if (personalityIndex != null)
            {
                var parent = personalityIndex.Parent;
                if (parent == null)
                {
                    Personality = string.Empty;
                    return;
                }
                var personalityParent = parent.Parent;
                var descriptionPath = string.Format("{0}_{1}", RdmStaticDefs.PersonalityDescription, personalityIndex.Value);
                var personalityDescription = personalityParent.GetElement(descriptionPath)?.GetAttribute(RdmStaticDefs.Dev_Description) as RdmAttribute<string>;
                Personality = personalityDescription != null ? personalityDescription.Value : string.Empty;
            }
            else
                Personality = string.Empty;
        }

        /// <summary>
        /// Controller ids give "manufacturer|device" when both parts exist, and subdevice ids give,
        /// for example, "SubDevice4" for index 4; any other case gives an empty string.
        /// </summary>
        private static string GetDevice(RdmModelElementId id)
        {
            var device = string.Empty;

            if (id.TargetModelElement == RdmModelElementTarget.Controller)
            {
                if (id.ManufacturerId != null && id.DeviceId != null)
                {
                    device = $@"{id.ManufacturerId}|{id.DeviceId}";
                }
            }
            else if (id.TargetModelElement == RdmModelElementTarget.Subdevice)
            {
                if (id.SubDeviceIndex != null)
                {
                    device = $@"SubDevice{id.SubDeviceIndex}";
                }
            }

            return device;
        }

        /// <summary>
        /// Works only on ushort attributes. Start 10 with footprint 6 gives "10 (15)", while a
        /// footprint of 1 or none gives "10"; the end is computed as an int, so it does not wrap at
        /// 65535.
        /// </summary>
        private static string GetDmxAddress(RdmAttributeBase start, RdmAttributeBase footprint)
        {
            var startAttr = start as RdmAttribute<UInt16>;
            if (startAttr != null)
            {
                var dmxAddress = startAttr.GetTextValue();
                if (footprint is RdmAttribute<UInt16> footprintAttr && footprintAttr.Value > 1)
                {
                    var endAttr = startAttr.Value + (footprintAttr.Value - 1);
                    dmxAddress += string.Format(" ({0})", endAttr);
                }
                return dmxAddress;
            }
            return string.Empty;
        }

        /// <summary>
        /// The footprint is searched for in the DmxPersonalities element under the attribute's
        /// grandparent; without it only the start address is shown.
        /// </summary>
        private string GetDmxAddress(RdmAttributeBase attribute)
        {
            if (attribute != null)
            {
                var footprintElement = attribute.Parent.Parent.GetElement("DmxPersonalities");
                RdmAttributeBase footprintAttribute = null;
                if (footprintElement != null)
                    footprintAttribute = footprintElement.GetAttribute("DMXFootprint");
                return GetDmxAddress(attribute, footprintAttribute);
            }
            return string.Empty;
        }

        /// <summary>
        /// A target-type check only, true for controller and port ids; whether RDM is actually
        /// switched on is answered by IsRdmNodeEnabled.
        /// </summary>
        private static bool IsNodeRdmEnabled(RdmModelElementId id)
        {
            return id.TargetModelElement == RdmModelElementTarget.Controller ||
                   id.TargetModelElement == RdmModelElementTarget.Port;
        }

        /// <summary>
        /// Controller and port nodes get an "RDM " or "DMX " prefix. Unknown status then adds
        /// "Online", "Waiting" or "Idle", and Ok and Error add their own names. Example: a port
        /// with RDM on, unknown status and discovery done reads "RDM Online"; any other status
        /// value adds nothing.
        /// </summary>
        private string GetNewStatusSring()
        {
            var deviceStatus = TopologyElement.Status;

            var newStatusString = "";

            if (IsNodeRdmEnabled(TopologyElementId))
            {
                newStatusString = IsRdmEnabled ? "RDM " : "DMX ";
            }

            switch (deviceStatus)
            {
                case RdmFilterStatusType.RdmFilterStatus_Unknown:
                    {
                        newStatusString += IsRdmEnabled ? (IsInitialDiscovered ? "Online" : "Waiting") : "Idle";
                        break;
                    }
                case RdmFilterStatusType.RdmFilterStatus_Ok:
                    {
                        newStatusString += "Ok";
                        break;
                    }
                case RdmFilterStatusType.RdmFilterStatus_Error:
                    {
                        newStatusString += "Error";
                        break;
                    }
            }

            newStatusString += TopologyElement.IsCurrentlyDiscovered ? "" : "";
            return newStatusString;
        }

        /// <summary>
        /// A controller counts as enabled when at least one non-null port entry is true, and a port
        /// uses the manager's value, with null meaning false. A device root asks its parent and a
        /// subdevice its grandparent; a null element gives false.
        /// </summary>
        private bool IsRdmNodeEnabled(RdmTopologyElement element)
        {
            if (element != null)
            {
                var target = element.Id.TargetModelElement;
                switch (target)
                {
                    case RdmModelElementTarget.Controller:
                        var ctrlStatus = _sympholightRdmManager.GetControllerRdmStatus(element.Id.ControllerGuid);
                        if (ctrlStatus != null)
                        {
                            return ctrlStatus.Count(x => (x != null) && x.Value) > 0;
                        }
                        break;
                    case RdmModelElementTarget.Port:
                        {
                            if (element.Id.PortId != null)
                            {
                                var portStatus = _sympholightRdmManager.GetPortRdmStatus(element.Id.ControllerGuid, (int)element.Id.PortId.Value);
                                if (portStatus != null)
                                {
                                    return portStatus == true;
                                }
                            }
                        }
                        break;
                    case RdmModelElementTarget.DeviceRootElement:
                        return IsRdmNodeEnabled(element.Parent);
                    case RdmModelElementTarget.Subdevice:
                        return IsRdmNodeEnabled(element.Parent?.Parent);
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the dispatcher; after updating its own status it queues the parent's refresh, so
        /// a change low in the tree reaches every ancestor.
        /// </summary>
        private void RefreshViewModels()
        {
            this.StatusString = GetNewStatusSring();
            Parent?.OnRefreshViewModels();
        }
        #endregion
    }
}
