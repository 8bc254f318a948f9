/*
 * Keeps the display state of one signal flag attached to a port: its name, colour and whether it
 * has connections. It also keeps a list of "tab - block - port label" entries for the other ports
 * that share the flag. The constructor hooks the flag's events and runs AddPort for each existing
 * port. AddPort in turn hooks the port, its block and its tab, so that any rename rebuilds the
 * matching entry. _connectedPorts and _connectedPortNames are kept in step by index, and the
 * rename handlers and JumpToPort both rely on that. Selecting the flag updates the selection
 * manager and spreads the highlight to the flags with the same Id on connected ports; Destroy
 * detaches the handlers and does its work only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;
using log4net;
using Sympholight.Common.Commands;
using Sympholight.Common.Utils;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    public class SignalFlagViewModel : AbstractModelBase
    {
        private const string EntrySeparator = " - ";
        private const string PortLabelSeparator = " ";
        private const string HighlightErrorMessage = "Failed to update signal flag highlighting: ";

        /// <summary>
        /// Ports of other blocks that share this flag, stored at the same index as their label in
        /// _connectedPortNames.
        /// </summary>
        private readonly List<IDesignTimePort> _connectedPorts;
        private readonly ObservableCollection<string> _connectedPortNames;
        private string _name;
        private Color _color;
        private bool _isConnected;
        private ICommand _jumpToPort;
        private ICommand _select;
        private bool _isSelected;
        private bool _isHighlighted;
        /// <summary>
        /// Set at the end of Destroy so that later calls return early; read and written only under
        /// _syncRoot.
        /// </summary>
        private bool _isDestroyed;
        private ISignalFlag _signalFlag;
        private readonly PortViewModel _owner;
        private readonly Guid _id;
        private readonly ReadOnlyObservableCollection<string> _readOnlyConnectedPortNames;
        private readonly object _syncRoot = new object();
        private readonly ILog _log = LogManager.GetLogger(typeof(SignalFlagViewModel).Assembly, nameof(SignalFlagViewModel));

        /// <summary>
        /// Name and Color are set before the flag's events are hooked, and the ports already on the
        /// flag are added in order, so the initial entries follow SignalFlag.Ports order.
        /// </summary>
        public SignalFlagViewModel(PortViewModel owner, ISignalFlag signalFlag)
        {
            _owner = owner;
            _id = signalFlag.Id;
            Name = signalFlag.Name;
            Color = ProPhotoHelper.ToColor(signalFlag.Color);
            _connectedPorts = new List<IDesignTimePort>();
            _connectedPortNames = new ObservableCollection<string>();
            _readOnlyConnectedPortNames = new ReadOnlyObservableCollection<string>(_connectedPortNames);
            SignalFlag = signalFlag;
            SignalFlag.ColorChanged += HandleColorChanged;
            SignalFlag.NameChanged += HandleNameChanged;
            SignalFlag.ConnectionsChanged += HandleConnectionsChanged;
            SignalFlag.PortsChanged += HandlePortsChanged;
            IsConnected = SignalFlag.Connections.Count > 0;
            for (int i = 0; i < SignalFlag.Ports.Count; i++)
            {
                IDesignTimePort port = SignalFlag.Ports[i];
                AddPort(port);
            }
        }

        public ISignalFlag SignalFlag
        {
            get { return _signalFlag; }
            private set { _signalFlag = value; }
        }

        public PortViewModel Owner
        {
            get { return _owner; }
        }

        public string OwnerName
        {
            get
            {
                // Empty when the flag has no owning port; otherwise the entry is built like the
                // connected-port entries, from the owning port's tab and block.
                if (SignalFlag.OwningPort != null)
                {
                    var owningPort = (IInterchangeableInputContent)SignalFlag.OwningPort;
                    IWorkflowTabModel tab = owningPort.Owner.Owner.GetTab(owningPort.Owner.ShowTab);
                    return FormatEntry(tab.TabName, owningPort.Owner.DisplayName, SignalFlag.OwningPort);
                }
                return "";
            }
        }

        public Guid Id
        {
            get { return _id; }
        }

        public ICommand RemoveSignalFlag
        {
            get { return Owner.RemoveSignalFlag; }
        }

        public ICommand JumpToPort
        {
            get { return _jumpToPort ?? (_jumpToPort = new RelayCommand(ExecuteJumpToPort)); }
        }

        public ICommand Select
        {
            get { return _select ?? (_select = new RelayCommand(ExecuteSelect)); }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                if (value != _color)
                {
                    _color = value;
                    OnPropertyChanged(nameof(Color));
                    // TextColor is derived from the colour, so bindings to it are told to refresh
                    // as well.
                    OnPropertyChanged(nameof(TextColor));
                }
            }
        }

        public Color TextColor
        {
            get
            {
                // Uses the weighted luminance 0.299 R + 0.587 G + 0.114 B. At or below 128 the
                // background counts as dark and the text is white; above it the text is black.
                // Pure red gives about 76.2, so its text is white; yellow (255, 255, 0) gives
                // about 225.9, so its text is black.
                if (!(0.299 * _color.R + 0.587 * _color.G + 0.114 * _color.B > 128.0))
                {
                    return Colors.White;
                }
                return Colors.Black;
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (value != _isConnected)
                {
                    _isConnected = value;
                    OnPropertyChanged(nameof(IsConnected));
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    // Selecting marks the owning block as selected, clears connection selections
                    // and passes a one-element list with this flag to UpdateSelectionSignalFlags.
                    // Deselecting only removes this flag from SelectionSignalFlags.
                    if (_isSelected)
                    {
                        Owner.Owner.IsSelected = true;
                        Owner.Owner.Owner.UnselectAllConnections();
                        Owner.Owner.Owner.SelectionManager.UpdateSelectionSignalFlags(new List<SignalFlagViewModel> { this });
                    }
                    else
                    {
                        Owner.Owner.Owner.SelectionManager.SelectionSignalFlags.Remove(this);
                    }
                    // The highlight follows the selection and is then pushed to the flags on the
                    // connected ports.
                    IsHighlighted = IsSelected;
                    UpdateConnectedHighlights();
                }
            }
        }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                if (value != _isHighlighted)
                {
                    _isHighlighted = value;
                    OnPropertyChanged(nameof(IsHighlighted));
                }
            }
        }

        public ReadOnlyObservableCollection<string> ConnectedPorts
        {
            get { return _readOnlyConnectedPortNames; }
        }

        /// <summary>
        /// The lock keeps two concurrent calls from both unsubscribing. Null-conditional access
        /// along the owner chains lets teardown proceed even when a port's block or tab owner is
        /// already gone.
        /// </summary>
        public void Destroy()
        {
            lock (_syncRoot)
            {
                if (_isDestroyed)
                {
                    return;
                }

                var owningPort = (IInterchangeableInputContent)SignalFlag?.OwningPort;
                IWorkflowTabModel tab = owningPort?.Owner?.Owner?.GetTab(owningPort.Owner.ShowTab);
                if (tab != null)
                {
                    tab.TabNameChanged -= HandleTabNameChanged;
                }

                if (SignalFlag != null)
                {
                    for (int i = 0; i < SignalFlag.Ports.Count; i++)
                    {
                        var portContent = (IInterchangeableInputContent)SignalFlag.Ports[i];
                        UnsubscribePort(portContent);
                        IWorkflowTabModel portTab = portContent.Owner?.Owner?.GetTab(portContent.Owner.ShowTab);
                        if (portTab != null)
                        {
                            portTab.TabNameChanged -= HandleTabNameChanged;
                        }
                    }
                    SignalFlag.ColorChanged -= HandleColorChanged;
                    SignalFlag.NameChanged -= HandleNameChanged;
                    SignalFlag.ConnectionsChanged -= HandleConnectionsChanged;
                    SignalFlag.PortsChanged -= HandlePortsChanged;
                    // Clearing SignalFlag drops this view model's reference to the model flag.
                    SignalFlag = null;
                }

                _isDestroyed = true;
            }
        }

        /// <summary>
        /// The parameter is an index into ConnectedPorts, and -1 jumps to the flag's owning port.
        /// Any other out-of-range index, and any parameter that is not an int, does nothing.
        /// </summary>
        private void ExecuteJumpToPort(object parameter)
        {
            if (parameter is int)
            {
                int index = (int)parameter;
                if (index >= 0 && index < _connectedPorts.Count)
                {
                    JumpTo(_connectedPorts[index]);
                    return;
                }
                if (index == -1)
                {
                    JumpTo(SignalFlag.OwningPort);
                }
            }
        }

        private void JumpTo(IDesignTimePort port)
        {
            if (port == null)
            {
                return;
            }

            var content = (IInterchangeableInputContent)port;
            // Switches the model's current tab only when the target block is shown on a tab other
            // than the one whose Id sits three owners up. It then selects that block and fits the
            // current tab's view if the command allows it.
            if (content.Owner.ShowTab != Owner.Owner.Owner.Id)
            {
                content.Owner.Owner.CurrentTab = content.Owner.Owner.GetTab(content.Owner.ShowTab);
            }
            Owner.Owner.Owner.SelectionManager.UpdateSelection(new List<IDesignTimeBlock> { content.Owner });
            TabViewModel currentTab = Owner.Owner.Owner.Owner.CurrentTab;
            if (currentTab.FitViewToContent.CanExecute(null))
            {
                currentTab.FitViewToContent.Execute(null);
            }
        }

        /// <summary>
        /// All flags are unselected first. The string parameter must parse as a bool ("True" or
        /// "False", case-insensitive), or bool.Parse throws.
        /// </summary>
        private void ExecuteSelect(object parameter)
        {
            Owner.Owner.Owner.UnselectAllSignalFlags();
            IsSelected = bool.Parse((string)parameter);
        }

        private void HandleColorChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e)
        {
            Color = ProPhotoHelper.ToColor(e.NewValue);
        }

        private void HandleNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            Name = e.NewValue;
        }

        private void HandleConnectionsChanged(object sender, ListChangedEventArgs<IDesignTimeConnection> e)
        {
            IsConnected = SignalFlag.Connections.Count > 0;
        }

        /// <summary>
        /// New ports go through AddPort, as in the constructor. For each removed port, its handlers
        /// and its tab's handler are detached, and the first entry with the same block Id and port
        /// identifier is dropped from both lists.
        /// </summary>
        private void HandlePortsChanged(object sender, ListChangedEventArgs<IDesignTimePort> e)
        {
            if (e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    IDesignTimePort port = e.NewItems[i];
                    AddPort(port);
                }
            }

            if (e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    var removed = (IInterchangeableInputContent)e.OldItems[i];
                    UnsubscribePort(removed);

                    IWorkflowTabModel tab = removed.Owner.Owner.GetTab(removed.Owner.ShowTab);
                    if (tab != null)
                    {
                        tab.TabNameChanged -= HandleTabNameChanged;
                    }

                    for (int j = 0; j < _connectedPorts.Count; j++)
                    {
                        var connected = (IInterchangeableInputContent)_connectedPorts[j];
                        if (removed.Owner.Id == connected.Owner.Id && removed.Identifier == connected.Identifier)
                        {
                            _connectedPorts.RemoveAt(j);
                            if (_connectedPortNames.Count < j)
                            {
                                break;
                            }
                            _connectedPortNames.RemoveAt(j);
                            break;
                        }
                    }
                }

                // A removed port can share its block or tab with a remaining port, and the
                // detaching above also cut that shared subscription. This call restores it for
                // every port still on the flag.
                ResubscribeSharedHandlers();
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so a block or tab shared by several ports
        /// ends up with one subscription rather than one per port.
        /// </summary>
        private void ResubscribeSharedHandlers()
        {
            for (int i = 0; i < SignalFlag.Ports.Count; i++)
            {
                var content = (IInterchangeableInputContent)SignalFlag.Ports[i];
                content.Owner.DisplayNameChanged -= HandleBlockDisplayNameChanged;
                content.Owner.DisplayNameChanged += HandleBlockDisplayNameChanged;
                IWorkflowTabModel tab = content.Owner.Owner.GetTab(content.Owner.ShowTab);
                if (tab != null)
                {
                    tab.TabNameChanged -= HandleTabNameChanged;
                    tab.TabNameChanged += HandleTabNameChanged;
                }
            }
        }

        /// <summary>
        /// Matches entries by the block's ShowTab against the sender's TabIdentifier, so every
        /// entry on the renamed tab is rebuilt.
        /// </summary>
        private void HandleTabNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            IWorkflowTabModel tab = (IWorkflowTabModel)sender;
            for (int i = 0; i < _connectedPorts.Count; i++)
            {
                IDesignTimePort port = _connectedPorts[i];
                var content = (IInterchangeableInputContent)port;
                if (content.Owner.ShowTab == tab.TabIdentifier)
                {
                    _connectedPortNames[i] = FormatEntry(tab.TabName, content.Owner.DisplayName, port);
                }
            }
        }

        /// <summary>
        /// Matches entries by block Id; one block can own several entries when several of its ports
        /// share the flag.
        /// </summary>
        private void HandleBlockDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            IDesignTimeBlock block = (IDesignTimeBlock)sender;
            for (int i = 0; i < _connectedPorts.Count; i++)
            {
                IDesignTimePort port = _connectedPorts[i];
                if (((IInterchangeableInputContent)port).Owner.Id == block.Id)
                {
                    IWorkflowTabModel tab = block.Owner.GetTab(block.ShowTab);
                    _connectedPortNames[i] = FormatEntry(tab.TabName, block.DisplayName, port);
                }
            }
        }

        /// <summary>
        /// The entry is found by reference equality with the sender. A null sender returns early,
        /// while a sender that is not an IDesignTimePort makes the cast throw.
        /// </summary>
        private void UpdatePortEntry(object sender)
        {
            IDesignTimePort port = (IDesignTimePort)sender;
            if (port == null)
            {
                return;
            }

            for (int i = 0; i < _connectedPorts.Count; i++)
            {
                if (port == _connectedPorts[i])
                {
                    // The tab is taken from the connected port's own block, as for block renames.
                    IDesignTimeBlock block = ((IInterchangeableInputContent)port).Owner;
                    IWorkflowTabModel tab = block?.Owner?.GetTab(block.ShowTab);
                    _connectedPortNames[i] = FormatEntry(tab?.TabName, block?.DisplayName, port);
                    return;
                }
            }
        }

        private void HandlePortDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            UpdatePortEntry(sender);
        }

        private void HandlePortPostfixChanged(object sender, ValueChangedEventArgs<string> e)
        {
            UpdatePortEntry(sender);
        }

        private void HandlePortPrefixChanged(object sender, ValueChangedEventArgs<string> e)
        {
            UpdatePortEntry(sender);
        }

        /// <summary>
        /// Every subscription is removed before it is added, so calling this again for the same
        /// port, block or tab does not stack handlers. The tab handler is attached for every port,
        /// but only ports on blocks other than the owning block get an entry, so the flag's own
        /// port is never listed.
        /// </summary>
        private void AddPort(IDesignTimePort port)
        {
            var content = (IInterchangeableInputContent)port;
            content.DisplayNameChanged -= HandlePortDisplayNameChanged;
            content.DisplayNameChanged += HandlePortDisplayNameChanged;
            content.PrefixChanged -= HandlePortPrefixChanged;
            content.PrefixChanged += HandlePortPrefixChanged;
            content.PostfixChanged -= HandlePortPostfixChanged;
            content.PostfixChanged += HandlePortPostfixChanged;
            content.Owner.DisplayNameChanged -= HandleBlockDisplayNameChanged;
            content.Owner.DisplayNameChanged += HandleBlockDisplayNameChanged;

            IWorkflowTabModel tab = content.Owner.Owner.GetTab(content.Owner.ShowTab);
            tab.TabNameChanged -= HandleTabNameChanged;
            tab.TabNameChanged += HandleTabNameChanged;

            if (content.Owner.Id != Owner.Owner.Id)
            {
                _connectedPorts.Add(port);
                _connectedPortNames.Add(FormatEntry(tab.TabName, content.Owner.DisplayName, port));
            }
        }

        /// <summary>
        /// Tab handlers are left alone here, because a tab can be shared with other ports; callers
        /// detach them separately.
        /// </summary>
        private void UnsubscribePort(IInterchangeableInputContent port)
        {
            port.DisplayNameChanged -= HandlePortDisplayNameChanged;
            port.PrefixChanged -= HandlePortPrefixChanged;
            port.PostfixChanged -= HandlePortPostfixChanged;
            port.Owner.DisplayNameChanged -= HandleBlockDisplayNameChanged;
        }

        /// <summary>
        /// For tab "Main", block "Mixer" and a port with an empty prefix, display name "Gain" and
        /// postfix "dB", the result is "Main - Mixer -  Gain dB". The double space comes from the
        /// empty prefix.
        /// </summary>
        private static string FormatEntry(string tabName, string blockName, IDesignTimePort port)
        {
            return string.Concat(new[] { tabName, EntrySeparator, blockName, EntrySeparator, GetPortLabel(port) });
        }

        private static string GetPortLabel(IDesignTimePort port)
        {
            var content = (IInterchangeableInputContent)port;
            return string.Concat(new[] { content.Prefix, PortLabelSeparator, content.DisplayName, PortLabelSeparator, content.Postfix });
        }

        /// <summary>
        /// For each connection, the InPort is taken unless it is this flag's own port, matched by
        /// block Id and port identifier; in that case the OutPort is the far end. That port's view
        /// model is found through its tab and block, and the flag there with the same Id gets this
        /// IsHighlighted value. Exceptions are logged rather than thrown, so a failed lookup does
        /// not break the selection change.
        /// </summary>
        private void UpdateConnectedHighlights()
        {
            try
            {
                for (int i = 0; i < SignalFlag.Connections.Count; i++)
                {
                    IDesignTimePort port = SignalFlag.Connections[i].InPort;
                    if (port == null)
                    {
                        continue;
                    }

                    if (Owner.Owner.Id == ((IInterchangeableInputContent)port).Owner.Id
                        && Owner.Id == ((IInterchangeableInputContent)port).Identifier)
                    {
                        port = SignalFlag.Connections[i].OutPort;
                    }

                    var content = (IInterchangeableInputContent)port;
                    IDesignTimeBlock block = content.Owner;
                    BlockViewModel blockViewModel = Owner.Owner.Owner.Owner.FindTab(block.ShowTab)?.FindBlock(block.Id);
                    PortViewModel portViewModel = blockViewModel?.FindPort(content.Identifier);
                    SignalFlagViewModel flag = portViewModel?.FindSignalFlag(Id);
                    if (flag != null)
                    {
                        flag.IsHighlighted = IsHighlighted;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(HighlightErrorMessage + ex);
            }
        }
    }
}
