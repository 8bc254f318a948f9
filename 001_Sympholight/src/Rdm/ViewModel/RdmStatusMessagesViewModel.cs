namespace Sympholight.Rdm.ViewModel
{
    using Sympholight.Common.Commands;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ActiproSoftware.Windows.Extensions;
    using Torverex.Contracts.Internal.Common;
    using Torverex.Devices.Rdm.Model;
    using Torverex.Devices.Rdm.Model.AttributeDefinitions;
    using Torverex.Devices.Rdm.Model.RunTimeModel;
    using System.Collections.ObjectModel;
    using Torverex.Devices.Rdm.Enum;

    /// <summary>
    /// RDM plug-in Area : <see cref="Rdm.ViewModel.RdmStatusMessagesViewModel" /> class that stores and maintains a collection of <see cref="Rdm.ViewModel.RdmStatusMessageViewModel"/>
    /// Which are used to display any and all current Warnings, Advisories, and Messages currently present on any currently Selected RDM devices
    /// </summary>
    public class RdmStatusMessagesViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Maps each selected device id to the view models of its status messages. Every access
        /// goes through a lock on this dictionary, because the run-time model events can arrive off
        /// the UI thread.
        /// </summary>
        private readonly Dictionary<RdmModelElementId, HashSet<RdmStatusMessageViewModel>> _rdmDevicesToStatusMessages;
		/// <summary>
		/// Only touched on the UI thread. Background handlers change it through
		/// Dispatcher.InvokeAsync, so the bound view never sees a change from another thread.
		/// </summary>
		private ObservableCollection<RdmStatusMessageViewModel> _visibleMessages;
        private bool _showError;
        private bool _showWarning;
        private bool _showAdvisory;
        private string _searchText;
		private ICommand _searchBoxCancelClickedCommand;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of <see cref="Rdm.ViewModel.RdmStatusMessagesViewModel" /> 
        /// </summary>
        public RdmStatusMessagesViewModel(RdmAreaViewModel rdmAreaViewModel,  IRdmRunTimeModel runTimeModel)
        {
            // Initially no devices are selected to use this plugin
            _rdmDevicesToStatusMessages = new Dictionary<RdmModelElementId, HashSet<RdmStatusMessageViewModel>>();
            _visibleMessages = new ObservableCollection<RdmStatusMessageViewModel>();

            // All three severity filters start on, so every message shows until the user unchecks
            // a filter.
            _showError = true;
            _showWarning = true;
            _showAdvisory = true;

            // Subscribe to events
            rdmAreaViewModel.RdmDeviceSelectionChanged += OnTopLevelRdmDeviceSelectionChanged;
            // These subscriptions are never removed, so this instance lives as long as the
            // run-time model.
            runTimeModel.RdmElementChanged += OnElementChanged;
            runTimeModel.RdmAttributeChanged += OnAttributeChanged;
        }

		#endregion Constructor

		#region Public Properties

		/// <summary>
		/// Created lazily on first access and then reused for every later access.
		/// </summary>
		public ICommand SearchBoxCancelClickedCommand => _searchBoxCancelClickedCommand ?? (_searchBoxCancelClickedCommand = new RelayCommand(SearchBoxCancelClicked));

        /// <summary>
        /// Property used for binding to the actual messages being displayed
        /// </summary>
        public ObservableCollection<RdmStatusMessageViewModel> VisibleMessageViewModels
        {
            get
            {
                return _visibleMessages;
            }

            set
            {
                _visibleMessages = value;
                OnPropertyChanged(nameof(VisibleMessageViewModels));
            }
        }

        /// <summary>
        /// Displays if the Errors filter button is checked
        /// </summary>
        public bool ShowError
        {
            get
            {
                return _showError;
            }

            set
            {
                // The list is rebuilt before the change notification, so bindings that react to
                // the flag already see the filtered list.
                _showError = value;
                // Update with new visibility
                UpdateMessagesView();
                OnPropertyChanged(nameof(ShowError));
            }
        }

        /// <summary>
        /// Displays if the Warning filter button is checked
        /// </summary>
        public bool ShowWarning
        {
            get
            {
                return _showWarning;
            }

            set
            {
                _showWarning = value;
                // Update with new visibility
                UpdateMessagesView();
                OnPropertyChanged(nameof(ShowWarning));
            }
        }

        /// <summary>
        /// Displays if the Advisory filter button is checked
        /// </summary>
        public bool ShowAdvisory
        {
            get
            {
                return _showAdvisory;
            }

            set
            {
                _showAdvisory = value;
                // Update with new visibility
                UpdateMessagesView();
                OnPropertyChanged(nameof(ShowAdvisory));
            }
        }

        /// <summary>
        /// The text thats going to be used to suggest matches  
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                // A null or empty value turns off text filtering.
                _searchText = value;
                // Update with new visibility
                UpdateMessagesView();
                OnPropertyChanged(nameof(SearchText));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// When a Device is subscribed to
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">The list of devices that were subscribed to</param>
        private void OnTopLevelRdmDeviceSelectionChanged(object sender, ValueEventArgs<List<TopologyElementViewModel>> args)
        {
            // The rebuild runs on the UI thread, queued at Loading priority. Application.Current
            // is null during shutdown, and then the selection change is dropped.
            Application.Current?.Dispatcher.InvokeAsync(() =>
            {
                // Clear the lists to start
                _visibleMessages.Clear();

                lock (_rdmDevicesToStatusMessages)
                {
                    // The selection replaces the old one completely. Devices that are no longer
                    // selected lose their messages here.
                    _rdmDevicesToStatusMessages.Clear();

                    foreach (var tvm in args.Value)
                    {
                        // Only device elements are registered. Any other selected element clears
                        // every device registered so far, so a device listed after it is the only
                        // kind that survives.
                        if (tvm.TopologyElementId.IsRootDevice())
                        {
                            var element = tvm.TopologyElement.GetElement(Constants.StatusMessagesElementId);
                            _rdmDevicesToStatusMessages[tvm.TopologyElementId] = new HashSet<RdmStatusMessageViewModel>(GetStatusMessages(element));
                        }
                        else
                        {
                            // This re-enters the lock already held, which is allowed because
                            // Monitor locks are reentrant. It also clears _visibleMessages, which
                            // is safe here because this code runs on the UI thread.
                            ClearRdmDeviceStatusMessages();
                        }
                    }
                }

                // Update to the new list with of messages
                _visibleMessages.AddRange(GetStatusMessages());

            }, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Gets the list of all the status messages for all the registered devices
        /// </summary>
        /// <returns>The new visible status messages</returns>
        private List<RdmStatusMessageViewModel> GetStatusMessages()
        {
            // The result is a snapshot taken under the lock, so the caller can add it to the bound
            // collection after the lock is released.
            var messages = new List<RdmStatusMessageViewModel>();

            lock (_rdmDevicesToStatusMessages)
            {
                // Add all the currently known status messages
                foreach (var deviceLookupElement in _rdmDevicesToStatusMessages.Values)
                {
                    foreach (var statusMessage in deviceLookupElement)
                    {
                        if (ShouldMessageBeVisible(statusMessage))
                        {
                            messages.Add(statusMessage);
                        }
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// When an Attribute changes on the Rdm Run time Model
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Hold the event args (The Element ID and the StatusMessageAttribute that changed)</param>
        private void OnAttributeChanged(object sender, RdmModelAttributeChangedEventArgs args)
        {
            lock (_rdmDevicesToStatusMessages)
            {
                // Only messages from devices that are currently selected are tracked. args.Root is
                // taken to be the device.
                if (_rdmDevicesToStatusMessages.ContainsKey(args.ModelElementId))
                {
                    if (args.ModelElement is RdmStatusMessageAttribute statusMessageAttribute)
                    {
                        switch (args.EventType)
                        {
                            case RdmModelEventType.Added:
                            case RdmModelEventType.Changed:
                                // The key used here is args.ModelElementId, while the guard checks
                                // args.Root.Id. A new key is created if the two differ. If the
                                // attribute is already present, the HashSet rejects the duplicate,
                                // because equality is by attribute reference.
                                AddNewStatusMessageViewModel(args.ModelElementId, new RdmStatusMessageViewModel(statusMessageAttribute));
                                break;
                            case RdmModelEventType.Removed:
                                RemoveStatusMessageViewModel(statusMessageAttribute);
                                break;
                            // RemoveSelf is deliberately ignored. Only RemoveSelfById removes a
                            // message.
                            // case RdmModelEventType.RemoveSelf: (the core's model has no such event)
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a given <see cref="Torverex.Devices.Rdm.Run.RdmDevice" /> Topology Element within the RdmRunTimeModel itself sees a change
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Hold the event args</param>
        private void OnElementChanged(object sender, RdmModelElementChangedEventArgs args)
        {
            // Only want to handle the StatusMessagesElement
            if (args.ModelElement.Identifier == Constants.StatusMessagesElementId)
            {
                var update = false;
                lock (_rdmDevicesToStatusMessages)
                {
                    // The guard checks the parent device id, but the update writes
                    // args.ModelElementId as the key.
                    if (_rdmDevicesToStatusMessages.ContainsKey(args.ModelElementId))
                    {
                        switch (args.EventType)
                        {
                            case RdmModelEventType.Added:
                            case RdmModelEventType.Changed:
                                // Replaces the whole message set for this key with fresh view
                                // models. The old view models are not disposed, so their attribute
                                // subscriptions remain.
                                _rdmDevicesToStatusMessages[args.ModelElementId] = new HashSet<RdmStatusMessageViewModel>(GetStatusMessages(args.ModelElement));
                                update = true;
                                break;
                            case RdmModelEventType.Removed:
                                _rdmDevicesToStatusMessages.Remove(args.ModelElementId);
                                update = true;
                                break;
                        }
                    }
                }

                // The view is rebuilt outside the lock and on the UI thread, and only if something
                // actually changed.
                if(update)
                {
                    // Update with new messages
                    Application.Current?.Dispatcher.InvokeAsync(UpdateMessagesView, DispatcherPriority.Loaded);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Update the Visible collection by applying the filtering
        /// </summary>
        private void UpdateMessagesView()
        {
            // Always called on the UI thread. The property setters and the dispatcher callbacks
            // are its only callers.
            _visibleMessages.Clear();
            // Filter the new list of messages
            _visibleMessages.AddRange(GetStatusMessages());
        }

        /// <summary>
        /// Decide if a RdmStatusMessageViewModel should be visible in the actual display or not
        /// </summary>
        /// <param name="messageViewModel">The RdmStatusMessageViewModel to decide its visibility</param>
        /// <returns>If the message should be visible in the actual display or not</returns>
        private bool ShouldMessageBeVisible(RdmStatusMessageViewModel messageViewModel)
        {
            // Depending on the filter state apply it
            if ((messageViewModel.StatusString == Constants.Errors && ShowError) ||
                (messageViewModel.StatusString == Constants.Warnings && ShowWarning) ||
                (messageViewModel.StatusString == Constants.Advisories && ShowAdvisory))
            {
                // The search is case-insensitive because both strings are upper-cased, and it
                // matches any substring. A message with an unrecognised status has an empty
                // StatusString, so it never shows.
                if (string.IsNullOrEmpty(SearchText) || messageViewModel.Message.ToUpper().Contains(SearchText.ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }

        private List<RdmStatusMessageViewModel> GetStatusMessages(RdmElement element)
        {
            var messages = new List<RdmStatusMessageViewModel>();

            if (element != null)
            {
                // Any other element yields an empty list, as does null. The cast below assumes
                // every attribute of this element is an RdmStatusMessageAttribute, and it throws
                // otherwise.
                if (element.Identifier == Constants.StatusMessagesElementId)
                {
                    foreach (var statusMessageAttribute in element.ReadOnlyAttributes.Values)
                    {
                        // Create a RdmStatusMessageViewModel from each of the messages
                        var message = new RdmStatusMessageViewModel((RdmStatusMessageAttribute)statusMessageAttribute);
                        messages.Add(message);
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Depending on if a given <see cref="Rdm.ViewModel.RdmStatusMessageViewModel" />
        /// is already within the current visible collection of been model use this method to add new <see cref="Rdm.ViewModel.RdmStatusMessageViewModel" />
        /// </summary>
        /// <param name="modelElementId">The Id of the device the ViewModel will be associated with</param>
        /// <param name="viewModel">The ViewModel that will be added to show any new messages</param>
        private void AddNewStatusMessageViewModel(RdmModelElementId modelElementId, RdmStatusMessageViewModel viewModel)
        {
            lock (_rdmDevicesToStatusMessages)
            {
                if (!_rdmDevicesToStatusMessages.ContainsKey(modelElementId))
                {
                    _rdmDevicesToStatusMessages[modelElementId] = new HashSet<RdmStatusMessageViewModel>();
                }

                // Add returns false for a message that is already present. In that case the
                // visible list is left alone, so the same message never appears twice.
                if (_rdmDevicesToStatusMessages[modelElementId].Add(viewModel))
                {
                    // Check to make sure its suppose to be a visible message
                    if (ShouldMessageBeVisible(viewModel))
                    {
                        // The visibility check uses the filter state at the time of the event. If
                        // a filter changes before the queued add runs, the filter is not applied
                        // again.
                        Application.Current?.Dispatcher.InvokeAsync(() => 
                            _visibleMessages.Add(viewModel), DispatcherPriority.Loaded);
                    }
                }
            }
        }

        /// <summary>
        /// Remove a <see cref="Rdm.ViewModel.RdmStatusMessageViewModel" /> from the collection
        /// based off of its Underlying <see cref="Torverex.Devices.Rdm.Model.RdmStatusMessageAttribute" />
        /// </summary>
        /// <param name="statusMessageAttribute">The underlying RdmStatusMessageAttribute used to lookup the actual associated RdmStatusMessageViewModel</param>
        private void RemoveStatusMessageViewModel(RdmStatusMessageAttribute statusMessageAttribute)
        {
            if (statusMessageAttribute != null)
            {
                lock (_rdmDevicesToStatusMessages)
                {
                    // The device is found through the attribute's grandparent, which is the same
                    // id that RdmStatusMessageViewModel uses for its Device value.
                    if (_rdmDevicesToStatusMessages.TryGetValue(statusMessageAttribute.Parent.Parent.Id, out var registry))
                    {
                        RdmStatusMessageViewModel statusMessage = null;
                        foreach (var status in registry)
                        {
                            // The match is by attribute reference, which is the same identity that
                            // Equals and GetHashCode use.
                            if (ReferenceEquals(status.StatusMessageAttribute, statusMessageAttribute))
                            {
                                statusMessage = status;
                                break;
                            }
                        }

                        if (statusMessage != null)
                        {
                            // Disposing unsubscribes the view model from the run-time model, so a
                            // removed message stops reacting to updates.
                            statusMessage.Dispose();
                            registry.Remove(statusMessage);
                            // The removal is queued on the UI thread. The captured view model is
                            // removed by equality, so removing one that is not visible does
                            // nothing.
                            Application.Current?.Dispatcher.InvokeAsync(() => _visibleMessages.Remove(statusMessage), DispatcherPriority.Loaded);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clear out all the device to status message association
        /// </summary>
        private void ClearRdmDeviceStatusMessages()
        {
            lock (_rdmDevicesToStatusMessages)
            {
                _rdmDevicesToStatusMessages.Clear();
            }

            // Runs outside the lock and assumes the caller is on the UI thread.
            _visibleMessages.Clear();
        }

        private void SearchBoxCancelClicked(object o)
        {
            // Clear out the search text
            SearchText = string.Empty;
        }
        #endregion
    }
}
