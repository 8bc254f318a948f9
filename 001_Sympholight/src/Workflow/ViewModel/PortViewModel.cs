/*
 * Presents one design-time port of a workflow block to the WPF view. It mirrors the port's name,
 * prefix, postfix, current value, data type and signal flags as bindable properties. It turns the
 * model's connection and signal flag events into ConnectionViewModel and SignalFlagViewModel items
 * held by the owning block and workflow view models. The constructor reads the model's current
 * state and then subscribes to its events, and RemoveEventHandler detaches those model handlers
 * again. User edits to signal flags are not applied here; they are recorded as create, add or
 * remove commands on the workflow's undo/redo manager. The dialog list SuitableSignalFlags is
 * rebuilt from the workflow's flags, filtered by block, port class, direction, template grouping,
 * data type and filter text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows;
using Torverex.Contracts.Internal.EventArgs;
using Sympholight.Commands.Workflow;

using Sympholight.Common.Commands;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

// ReSharper disable once CheckNamespace

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    ///   ViewModel for a <see cref="IDesignTimePort" />
    /// </summary>
    public sealed class PortViewModel : ConnectorViewModel
    {
        /// <summary>
        /// Model port wrapped by this view model; it is set once in the constructor and also feeds
        /// GetHashCode.
        /// </summary>
        private readonly IDesignTimePort _port;
        /// <summary>
        /// Template selector computed once in the constructor from the port direction, so it cannot
        /// follow a later direction change.
        /// </summary>
        private readonly ConnectorType _type;

        /// <summary>
        /// Derived state: _hasSignalFlags, _hasMultipleSignalFlags and _firstSignalFlag are
        /// recomputed only in SignalFlags_CollectionChanged from the number of entries in
        /// _signalFlags.
        /// </summary>
        private bool _hasSignalFlags;
        private readonly ObservableCollection<SignalFlagViewModel> _signalFlags;
        /// <summary>
        /// The command fields below start null and are created on first access of their properties,
        /// then cached.
        /// </summary>
        private ICommand _showSignalFlagDialog;
        private bool _isSignalFlagDialogVisible;
        private string _createSignalFlagText;
        private ICommand _createSignalFlag;
        private ICommand _addSignalFlag;
        private ICommand _removeSignalFlag;
        private ICommand _fireEvent;
        /// <summary>
        /// Rebuilt by UpdateSuitableSignalFlags; its entries are separate SignalFlagViewModel
        /// instances that ClearPortSuitableSignalFlags destroys before emptying the list.
        /// </summary>
        private readonly ObservableCollection<SignalFlagViewModel> _suitableSignalFlags;
        private string _suitableSignalFlagsFilterText;
        private bool _hasMultipleSignalFlags;
        private SignalFlagViewModel _firstSignalFlag;

        /// <summary>
        /// Backing field for MaxPopupHeight, whose setter never stores less than 100.
        /// </summary>
        private double _maxPopupHeight;

        /// <summary>
        ///   Initializes a new instance of the <see cref="PortViewModel" /> class.
        /// </summary>
        /// <param name="port"> Model of the port </param>
        /// <param name="parentViewModel"> Specifies the owner BlockViewModel </param>
        public PortViewModel(IDesignTimePort port, BlockViewModel parentViewModel)
                : base(parentViewModel, port.Identifier)
        {
            _port = port;

            // local UI data
            _signalFlags = new ObservableCollection<SignalFlagViewModel>();
            // Subscribing before any flag is added lets HasSignalFlags, HasMultipleSignalFlags and
            // FirstSignalFlag follow the additions made later in this constructor.
            SignalFlags.CollectionChanged += SignalFlags_CollectionChanged;
            _suitableSignalFlagsFilterText = string.Empty;
            _suitableSignalFlags = new DeferrableObservableCollection<SignalFlagViewModel>();
            // set default values
            CreateSignalFlagTextInput = string.Empty;

            // update signalflags from microbots
            foreach (IDesignTimeConnection connection in Port.Connections)
            {
                // Only connections whose SignalFlagId is Guid.Empty become wire view models;
                // connections that carry a flag id are skipped here and in
                // HandleItemConnectionsChanged alike.
                if (connection.SignalFlagId == Guid.Empty)
                {
                    // The wire is shown only if the block at the other end and its port view model
                    // already exist in the workflow view model; otherwise
                    // HandleItemConnectionAdded disposes it.
                    HandleItemConnectionAdded(connection);
                }
            }

            // all SignalFlags that are connected to this port and are visible to this port
            for (int i = 0; i < Port.SignalFlags.Count; ++i)
            {
                // Port.SignalFlags holds ids that are resolved through GetSignalFlag; an id that
                // resolves to null, or to a flag with no owning port, produces no view model.
                ISignalFlag signalFlag = Port.GetSignalFlag(Port.SignalFlags[i]);
                if (signalFlag != null && signalFlag.OwningPort != null)
                {
                    SignalFlags.Add(new SignalFlagViewModel(this, signalFlag));
                }
            }

            // map connector type to template
            _type = Port.Direction == PortDirection.In
                            ? ConnectorType.PortInputData
                            : ConnectorType.PortOutputData;

            // set default values
            Prefix = ((IInterchangeableInputContent) Port).Prefix;
            // Prefix, name and postfix are read through the IInterchangeableInputContent cast, so
            // the port model must implement that interface or this cast throws.
            Name = ((IInterchangeableInputContent) Port).DisplayName;
            Postfix = ((IInterchangeableInputContent) Port).Postfix;
            Value = string.Empty;

            // register event handlers
            Port.ConnectionsChanged += HandleItemConnectionsChanged;
            ((IInterchangeableInputContent) Port).DisplayNameChanged += HandleItemDisplayNameChanged;
            ((IInterchangeableInputContent) Port).PrefixChanged += HandleItemPrefixChanged;
            ((IInterchangeableInputContent) Port).PostfixChanged += HandleItemPostfixChanged;
            // These subscriptions come after the initial reads, so model changes from here on
            // reach the handlers that keep the properties above in step.
            Port.SignalFlagListChanged += HandleItemSignalFlags_SignalFlagListChanged;

            // register data port events
            IDesignTimeDataPort dataPort = Port as IDesignTimeDataPort;
            if (dataPort != null)
            {
                // Only data ports expose a value and a data type, so event ports never get these
                // two handlers.
                dataPort.ValueChanged += dataPort_ValueChanged;
                dataPort.DataTypeChanged += HandleItemPort_DataTypeChanged;

                // set initial value
                Value = ToString(dataPort.CurrentRuntimeValue);
            }

            // Listens to the workflow view model so a change of ContentScale resizes the popup;
            // the call below computes the initial height.
            Owner.Owner.PropertyChanged += owner_PropertyChanged;
            UpdateMaxDropdownHeight();
        }

        /// <summary>
        ///   Model of the represented port.
        /// </summary>
        public IDesignTimePort Port
        {
            get { return _port; }
        }

        /// <summary>
        ///   Command for show signal flag dialog
        /// </summary>
        public ICommand ShowSignalFlagDialog
        {
            get
            {
                // Can execute only while the port has no wire; an input port additionally must
                // have no flag yet, while an output port may gain more.
                return _showSignalFlagDialog ?? (_showSignalFlagDialog = new RelayCommand(
                                                        HandleShowSignalFlagDialog,
                                                        param => !IsConnected &&
                                                                 ((Type == ConnectorType.PortInputData && !HasSignalFlags) ||
                                                                  Type == ConnectorType.PortOutputData)));
            }
        }

        /// <summary>
        ///   Command for create signal flag
        /// </summary>
        public ICommand CreateSignalFlag
        {
            get
            {
                // Can execute when the port already has a flag, is wired, or is an output port,
                // and the text input passes the uniqueness test of
                // CanCreateSignalFlagWithCurrentTextInput.
                return _createSignalFlag ?? (_createSignalFlag = new RelayCommand(
                                                     HandleCreateSignalFlag,
                                                     param => (HasSignalFlags || IsConnected ||
                                                               Type == ConnectorType.PortOutputData)
                                                              && CanCreateSignalFlagWithCurrentTextInput));
            }
        }

        /// <summary>
        ///   Command for add signal flag
        /// </summary>
        public ICommand AddSignalFlag
        {
            get
            {
                // The parameter is the SignalFlagViewModel picked from SuitableSignalFlags, and
                // HandleAddSignalFlag casts it to that type; only input ports accept it.
                return _addSignalFlag ?? (_addSignalFlag = new RelayCommand(
                                                     HandleAddSignalFlag,
                                                     param => Type == ConnectorType.PortInputData && param != null));
            }
        }

        /// <summary>
        ///   Command for remove signal flag
        /// </summary>
        public ICommand RemoveSignalFlag
        {
            // The parameter must be the Guid of the flag to remove, since HandleRemoveSignalFlag
            // unboxes it.
            get { return _removeSignalFlag ?? (_removeSignalFlag = new RelayCommand(HandleRemoveSignalFlag)); }
        }

        /// <summary>
        ///   Command for fire event flag
        /// </summary>
        public ICommand FireEvent
        {
            // Has no CanExecute condition; HandleFireEvent does nothing for ports that are not
            // event ports.
            get { return _fireEvent ?? (_fireEvent = new RelayCommand(HandleFireEvent)); }
        }

        /// <summary>
        ///   Type of the represented port.
        /// </summary>
        public override ConnectorType Type
        {
            get { return _type; }
        }

        /// <summary>
        ///   Identifier for the current popup height.
        /// </summary>
        public double MaxPopupHeight
        {
            get { return _maxPopupHeight; }
            set
            {
                // Values within 0.0001 of the stored one raise no notification; the test uses the
                // unclamped value, so with 100 stored, setting 50 passes it and stores 100 again.
                if (Math.Abs(_maxPopupHeight - value) < 0.0001d)
                    return;

                // Clamps to at least 100, so a very large content scale cannot shrink the popup
                // below that height.
                _maxPopupHeight = value < 100.0d ? 100.0d : value;
                OnPropertyChanged("MaxPopupHeight");
            }
        }
        /// <summary>
        ///   type of data the port has
        /// </summary>
        public override PortDataType DataType
        {
            get
            {
                // Ports that are not data ports, such as event ports, fall through to NONE.
                var port = Port as IDesignTimeDataPort;
                if (port != null)
                {
                    switch ((port).CurrentDataType.DataTypeCategory)
                    {
                        case BlockDataTypeCategory.Bool: case BlockDataTypeCategory.Number: case BlockDataTypeCategory.Text:
                            return PortDataType.SIMPLE;
                        // The `when` guards are tried in order, so an Object type that is an enum
                        // is reported as ENUM before the array test; an Object type that is
                        // neither gives NONE.
                        case BlockDataTypeCategory.Object when port.CurrentDataType.DesignTimeValueType.IsEnum:
                            return PortDataType.ENUM;
                        case BlockDataTypeCategory.Object when port.CurrentDataType.DesignTimeValueType.IsArray:
                            return PortDataType.ARRAY;
                    }
                }
                return PortDataType.NONE;
            }
        }

        /// <summary>
        /// Gets if the specified object can become connected.
        /// </summary>
        /// <value>The is connectable.</value>
        public override bool IsConnectable
        {
            get { return true; }
        }

        /// <summary>
        ///   Specifies if port has signal flags
        /// </summary>
        public bool HasSignalFlags
        {
            get { return _hasSignalFlags; }
            set
            {
                // Notifies only on a real change, which SignalFlags_CollectionChanged relies on
                // when it assigns the value after every collection change.
                if (value != _hasSignalFlags)
                {
                    _hasSignalFlags = value;
                    OnPropertyChanged("HasSignalFlags");
                }
            }
        }

        /// <summary>
        /// Option for if the port's signal flag dropdown is visible
        /// </summary>
        public bool HasMultipleSignalFlags
        {
            get { return _hasMultipleSignalFlags; }
            set
            {
                if (value != _hasMultipleSignalFlags)
                {
                    _hasMultipleSignalFlags = value;
                    OnPropertyChanged("HasMultipleSignalFlags");
                }
            }
        }

        /// <summary>
        /// The first (or only) signal flag on a port
        /// </summary>
        public SignalFlagViewModel FirstSignalFlag
        {
            get
            {
                return _firstSignalFlag;
            }

            set
            {
                // Reference comparison: assigning the same SignalFlagViewModel instance again
                // raises no notification.
                if (value != _firstSignalFlag)
                {
                    _firstSignalFlag = value;
                    OnPropertyChanged("FirstSignalFlag");
                }
            }
        }
        /// <summary>
        ///   Collection of all created signal flags.
        /// </summary>
        public ObservableCollection<SignalFlagViewModel> SignalFlags
        {
            get { return _signalFlags; }
        }

        /// <summary>
        ///   Collection of suitable signal flags which can be connected.
        /// </summary>
        public ObservableCollection<SignalFlagViewModel> SuitableSignalFlags
        {
            get { return _suitableSignalFlags; }
        }

        /// <summary>
        ///   Property to inform about signal flag dialog will visible.
        /// </summary>
        public bool IsSignalFlagDialogVisible
        {
            get { return _isSignalFlagDialogVisible; }
            set
            {
                if (value != _isSignalFlagDialogVisible)
                {
                    _isSignalFlagDialogVisible = value;
                    OnPropertyChanged("IsSignalFlagDialogVisible");
                }
            }
        }

        /// <summary>
        ///   Text input for creating signal flag
        /// </summary>
        public string CreateSignalFlagTextInput
        {
            // Starts as the empty string from the constructor; HandleShowSignalFlagDialog replaces
            // it with a generated default name when the dialog opens.
            get { return _createSignalFlagText; }
            set
            {
                if (value == _createSignalFlagText)
                    return;

                _createSignalFlagText = value;
                OnPropertyChanged("CreateSignalFlagTextInput");
                // Also raises the derived CanCreateSignalFlagWithCurrentTextInput, because that
                // property has no setter of its own and depends only on this text.
                OnPropertyChanged("CanCreateSignalFlagWithCurrentTextInput");
            }
        }

        /// <summary>
        ///   Test if signal flag can be created from input test
        /// </summary>
        public bool CanCreateSignalFlagWithCurrentTextInput
        {
            get
            {
                // Null or empty input counts as unique and returns true. Otherwise the test is an
                // exact, case-sensitive match against every flag name of the workflow model, so
                // "start" passes even if "Start" exists.
                bool isUnique = true;
                if (CreateSignalFlagTextInput != null && CreateSignalFlagTextInput.Length > 0)
                {
                    isUnique = true;
                    for (int i = 0; i < Port.Owner.Owner.SignalFlags.Count; i++)
                    {
                        if (CreateSignalFlagTextInput == Port.Owner.Owner.SignalFlags[i].Name)
                        {
                            isUnique = false;
                            break;
                        }
                    }
                }
                return isUnique;
            }
        }

        /// <summary>
        ///   Filter to only show signal flags which keep to the filter text.
        /// </summary>
        public string SuitableSignalFlagsFilterText
        {
            get { return _suitableSignalFlagsFilterText; }
            set
            {
                if (value != _suitableSignalFlagsFilterText)
                {
                    _suitableSignalFlagsFilterText = value;
                    UpdateSuitableSignalFlags();
                    OnPropertyChanged("SuitableSignalFlagsFilterText");
                }
            }
        }

        /// <summary>
        ///   Dispose this instance.
        /// </summary>
        public override void Dispose()
        {
            // Walks the workflow's wire list backwards so RemoveAt does not shift entries not yet
            // visited; every wire with this port at either end is disposed and removed.
            IList<ConnectionViewModel> wireCollection = Owner.Owner.Connections;
            for (int i = wireCollection.Count - 1; i >= 0; --i)
            {
                ConnectionViewModel connection = wireCollection[i];
                if (connection.SourceConnector == this || connection.DestConnector == this)
                {
                    connection.Dispose();
                    wireCollection.RemoveAt(i);
                }
            }
            // Each flag view model is destroyed but the collection is not cleared before
            // base.Dispose runs.
            for (int i = 0; i < SignalFlags.Count; ++i)
            {
                SignalFlags[i].Destroy();
            }
            base.Dispose();
        }

        /// <summary>
        ///   Find and return the signal flag with the given id
        /// </summary>
        /// <param name="signalFlagId">signal flag id</param>
        /// <returns>the signal flag with the given id</returns>
        public SignalFlagViewModel FindSignalFlag(Guid signalFlagId)
        {
            // Note: In case of already damaged models it may happen that multiple port
            // signal flags are available for a single model port. This is for example the 
            // case if a model is created using a runtime version from 2.1.x and it is opened
            // using 2.2.x or greater. Therefore we cannot throw an exeption in this place in case the
            // signal flag can't be found.
            SignalFlagViewModel signalFlag = null;
            // Returns the first flag with a matching id, or null when none matches; callers must
            // handle null.
            for (int i = 0; i < SignalFlags.Count; ++i)
            {
                if (SignalFlags[i].Id == signalFlagId)
                {
                    signalFlag = SignalFlags[i];
                    break;
                }
            }

            return signalFlag;
        }

        /// <summary>
        ///   Find and return a port that connects the two ports
        /// </summary>
        /// <param name="port">The Port to be tested for connection</param>
        /// <returns>If the two ports can be connected</returns>
        public Connectable CanConnect(PortViewModel port)
        {
            // The model port decides connectability; this view model only passes on the other
            // port's model.
            return _port.RequestConnect(port.Port);
        }

        /// <summary>
        ///   Returns unique hash code.
        /// </summary>
        /// <returns> Hash code. </returns>
        public override int GetHashCode()
        {
            // Built from the model port and its owning block, so two view models over the same
            // model port produce the same hash.
            return (17 * 23 + _port.GetHashCode()) * 23 +
                   _port.Owner.GetHashCode();
        }

        /// <summary>
        /// Detaches exactly the model handlers attached in the constructor, including the data port
        /// handlers when the port is a data port.
        /// </summary>
        protected override void RemoveEventHandler()
        {
            Port.ConnectionsChanged -= HandleItemConnectionsChanged;
            ((IInterchangeableInputContent) Port).DisplayNameChanged -= HandleItemDisplayNameChanged;
            ((IInterchangeableInputContent) Port).PrefixChanged -= HandleItemPrefixChanged;
            ((IInterchangeableInputContent) Port).PostfixChanged -= HandleItemPostfixChanged;
            Port.SignalFlagListChanged -= HandleItemSignalFlags_SignalFlagListChanged;

            IDesignTimeDataPort dataPort = Port as IDesignTimeDataPort;
            if (dataPort != null)
            {
                dataPort.ValueChanged -= dataPort_ValueChanged;
                dataPort.DataTypeChanged -= HandleItemPort_DataTypeChanged;
            }
        }

        /// <summary>
        /// Only ContentScale matters here; other property changes of the workflow view model are
        /// ignored.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //if the owner (workflow) is rescaled, this will update max popup height
            if (e.PropertyName == "ContentScale")
            {
                UpdateMaxDropdownHeight();
            }
        }

        private void UpdateMaxDropdownHeight()
        {
            // Worked values: a screen height of 1080 with scale 0.5 gives 2160, with scale 2 gives
            // 540, and a scale of 0.05 is raised to 0.1, giving 10800.
            var screenHeight = SystemParameters.PrimaryScreenHeight;
            var scaling = 1.0d;
            if (Owner != null && Owner.Owner != null)
            {
                // Without both owner levels the scaling stays 1, so the popup height equals the
                // screen height.
                scaling = Owner.Owner.ContentScale;
                if (scaling < .1d)
                {
                    scaling = .1d;
                }
            }
            MaxPopupHeight = screenHeight / scaling;
        }

        private void HandleItemPort_DataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
        {
            // The DataType getter is computed on demand, so raising the notification is enough for
            // bindings to read the new category.
            OnPropertyChanged("DataType");
        }

        private void dataPort_ValueChanged(object sender, ValueChangedEventArgs<object> e)
        {
            // A null event or a null new value both turn into an empty string via ToString below.
            Value = ToString(e?.NewValue);
        }

        private void HandleItemConnectionsChanged(object sender, ListChangedEventArgs<IDesignTimeConnection> e)
        {
            // Only additions and removals are handled; other list actions leave the wires
            // unchanged.
            switch (e.Action)
            {
                case ListAction.ItemAdded:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        if (e.NewItems[i].SignalFlagId == Guid.Empty)
                        {
                            HandleItemConnectionAdded(e.NewItems[i]);
                        }
                    }
                    break;
                case ListAction.ItemRemoved:
                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        if (e.OldItems[i].SignalFlagId == Guid.Empty)
                        {
                            HandleItemConnectionRemoved(e.OldItems[i]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps SignalFlags in step with the model's list of flag ids, whose items arrive boxed as
        /// Guid.
        /// </summary>
        private void HandleItemSignalFlags_SignalFlagListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        Guid signalFlagId = (Guid) e.NewItems[i];
                        // Ids already present are skipped, so a flag that already has a view model
                        // is not added a second time.
                        bool found = false;
                        for (int n = 0; n < SignalFlags.Count; ++n)
                        {
                            if (SignalFlags[n].Id == signalFlagId)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            ISignalFlag signalFlag = Port.GetSignalFlag(signalFlagId);
                            if (signalFlag != null)
                            {
                                SignalFlags.Add(new SignalFlagViewModel(this, signalFlag));
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        // Searches backwards and removes only the first match per removed id,
                        // destroying it before taking it out of the list.
                        for (int n = SignalFlags.Count - 1; n >= 0; --n)
                        {
                            if (((Guid) e.OldItems[i]) == SignalFlags[n].Id)
                            {
                                SignalFlags[n].Destroy();
                                SignalFlags.RemoveAt(n);
                                break;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset destroys every flag view model before clearing, because Clear alone
                    // would not call Destroy on them.
                    for (int i = 0; i < SignalFlags.Count; ++i)
                    {
                        SignalFlags[i].Destroy();
                    }
                    SignalFlags.Clear();
                    break;
            }
            // After any change the suitable list is emptied; it is filled again only when
            // UpdateSuitableSignalFlags runs, for example when the dialog opens or the filter
            // changes.
            ClearPortSuitableSignalFlags();
        }

        private void HandleShowSignalFlagDialog(object param)
        {
            // A bool parameter comes from opening or closing the dialog directly; the name and
            // filter are reset in both cases, before the visibility changes.
            if (param is bool)
            {
                CreateSignalFlagTextInput = CreateDefaultSignalFlagName();
                SuitableSignalFlagsFilterText = string.Empty;
                UpdateSuitableSignalFlags();
                IsSignalFlagDialogVisible = (bool) param;
            }
            else if (param is KeyEventArgs)
            {
                KeyEventArgs eventParam = (KeyEventArgs) param;
                // Escape resets the dialog state the same way as a close and hides it.
                if (eventParam.Key == Key.Escape)
                {
                    CreateSignalFlagTextInput = CreateDefaultSignalFlagName();
                    SuitableSignalFlagsFilterText = string.Empty;
                    UpdateSuitableSignalFlags();
                    IsSignalFlagDialogVisible = false;
                }
                else if (Char.IsLetterOrDigit(eventParam.Key.ToString()[0]))
                {
                    CreateSignalFlagTextInput = string.Empty;
                    UpdateSuitableSignalFlags();
                    IsSignalFlagDialogVisible = true;
                }
            }
        }

        private string CreateDefaultSignalFlagName()
        {
            // Example: for block "Timer" and port "Out", the base name is those two joined by the
            // localized separator; if it is taken, the loop tries the name followed by 1, then 2,
            // and so on until a free name is found.
            string name = Port.Owner.DisplayName + Strings.PortViewModel_CreateDefaultSignalFlagName_ +
                          Port.DisplayName;
            string nameProposal = name;
            int counter = 1;
            while (SignalFlagNameExists(nameProposal))
            {
                nameProposal = name + (counter++).ToString();
            }
            return nameProposal;
        }

        private bool SignalFlagNameExists(string name)
        {
            // Despite its name, the local is true when a flag with exactly this name exists in the
            // workflow model, and the method returns it as "exists".
            bool isUnique = false;
            for (int i = 0; i < Port.Owner.Owner.SignalFlags.Count; i++)
            {
                if (Port.Owner.Owner.SignalFlags[i].Name == name)
                {
                    isUnique = true;
                    break;
                }
            }
            return isUnique;
        }

        private void HandleCreateSignalFlag(object param)
        {
            // Hands the change to the undo/redo manager as a command built from the workflow
            // model, the block id, the port, the typed name and the focus delegate, rather than
            // editing SignalFlags here.
            Owner.Owner.UndoRedoManager.RecordCommand(new CreateSignalFlagCommand(Owner.Owner.Owner.WorkflowModel,
                                                                                  Owner.Owner.Id, Port,
                                                                                  CreateSignalFlagTextInput,
                                                                                  Owner.Owner.SetFocusDelegate));
            // Closes the dialog and empties the text input after recording; this runs whether or
            // not the command later succeeds.
            IsSignalFlagDialogVisible = false;
            CreateSignalFlagTextInput = string.Empty;
        }

        private void HandleAddSignalFlag(object param)
        {
            IDesignTimeWorkflowModel workFlow = Owner.Owner.Owner.WorkflowModel;
            Guid blockId = Owner.Owner.Id;
            // Records the chosen flag by its id; the flag view model passed in is the one from
            // SuitableSignalFlags, not from SignalFlags.
            Owner.Owner.UndoRedoManager.RecordCommand(new AddSignalFlagCommand(workFlow, blockId, Port,
                                                                               ((SignalFlagViewModel) param).Id,
                                                                               Owner.Owner.SetFocusDelegate));
            IsSignalFlagDialogVisible = false;
            // Clearing the filter already rebuilds the list when the filter text was not empty;
            // the explicit call below covers the case where it was already empty.
            SuitableSignalFlagsFilterText = string.Empty;
            UpdateSuitableSignalFlags();
        }

        private void HandleRemoveSignalFlag(object param)
        {
            // Passes whether this is an output port, so the recorded command can tell which end of
            // the flag is being removed.
            Owner.Owner.UndoRedoManager.RecordCommand(new RemoveSignalFlagCommand(Owner.Owner.Owner.WorkflowModel,
                                                                                  Owner.Owner.Id,
                                                                                  Port, (Guid) param,
                                                                                  Port.Direction == PortDirection.Out,
                                                                                  Owner.Owner.SetFocusDelegate));
        }

        private void HandleFireEvent(object param)
        {
            //fire event
            if (Port.PortClass == PortClass.EventPort)
            {
                // Both casts are tried because an event port may be an input or an output;
                // whichever matches raises its own execution request.
                IDesignTimeEventInPort eventInPort = Port as IDesignTimeEventInPort;
                IDesignTimeEventOutPort eventOutPort = Port as IDesignTimeEventOutPort;
                if (eventInPort != null)
                {
                    eventInPort.OnInputEventExecutionRequested();
                }
                else if (eventOutPort != null)
                {
                    eventOutPort.OnOutputEventExecutionRequested();
                }
            }
        }


        private void SignalFlags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With two or more flags FirstSignalFlag keeps its previous value; it is only
            // reassigned when exactly one flag or none remains.
            HasSignalFlags = SignalFlags.Count > 0;
            HasMultipleSignalFlags = SignalFlags.Count > 1;
            if (SignalFlags.Count == 1)
            {
                FirstSignalFlag = SignalFlags[0];
            }
            else if (SignalFlags.Count == 0)
            {
                FirstSignalFlag = null;
            }
        }

        private void HandleItemConnectionAdded(IDesignTimeConnection connection)
        {
            if (connection != null)
            {
                // The wire view model is created before its ends are known and is disposed below
                // if either end cannot be resolved.
                ConnectionViewModel newConnection = new ConnectionViewModel(Owner.Owner, connection);
                // An input port is the destination here and the connection's OutPort is the other
                // end. For an output port the roles swap.
                if (Port.Direction == PortDirection.In)
                {
                    // For an input port the connection's OutPort is the far end, so that block and
                    // port become the source and this port the destination.
                    BlockViewModel ownerBlock = FindBlock(connection.OutPort.Owner.Id);
                    if (ownerBlock != null)
                    {
                        PortViewModel otherPort = FindPort(connection.OutPort, ownerBlock);
                        if (otherPort != null)
                        {
                            newConnection.SourceConnector = otherPort;
                            newConnection.DestConnector = this;
                        }
                    }
                }
                else
                {
                    // For an output port the roles swap: this port is the source and the
                    // connection's InPort is the destination.
                    BlockViewModel ownerBlock = FindBlock(connection.InPort.Owner.Id);
                    if (ownerBlock != null)
                    {
                        PortViewModel otherPort = FindPort(connection.InPort, ownerBlock);
                        if (otherPort != null)
                        {
                            newConnection.SourceConnector = this;
                            newConnection.DestConnector = otherPort;
                        }
                    }
                }

                if (newConnection.SourceConnector != null && newConnection.DestConnector != null)
                {
                    // The model's colour channels are scaled by 255 and truncated to bytes, so 1.0
                    // gives 255 and 0.5 gives 127.
                    newConnection.Color = Color.FromArgb((byte) (connection.Color.A*255),
                                                         (byte) (connection.Color.R*255),
                                                         (byte) (connection.Color.G*255),
                                                         (byte) (connection.Color.B*255));
                    Owner.Owner.Connections.Add(newConnection);
                }
                else
                {
                    newConnection.Dispose();
                }
            }
        }

        private void HandleItemConnectionRemoved(IDesignTimeConnection connection)
        {
            if (connection != null)
            {
                // A wire matches when both of its ends have the same port identifiers and owning
                // block ids as the model connection; only the first match is removed and then
                // disposed.
                for (int i = 0; i < Owner.Owner.Connections.Count; ++i)
                {
                    ConnectionViewModel currentConnection = Owner.Owner.Connections[i];
                    if (currentConnection != null && currentConnection.SourceConnector != null &&
                        currentConnection.DestConnector != null &&
                        currentConnection.SourceConnector.Id == connection.OutPort.Identifier &&
                        currentConnection.SourceConnector.Owner.Id == connection.OutPort.Owner.Id &&
                        currentConnection.DestConnector.Id == connection.InPort.Identifier &&
                        currentConnection.DestConnector.Owner.Id == connection.InPort.Owner.Id)
                    {
                        Owner.Owner.Connections.RemoveAt(i);
                        currentConnection.Dispose();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the workflow view model's blocks; it returns null when no block has
        /// the id.
        /// </summary>
        private BlockViewModel FindBlock(Guid blockId)
        {
            BlockViewModel result = null;
            for (int i = 0; i < Owner.Owner.Blocks.Count; ++i)
            {
                if (Owner.Owner.Blocks[i].Id == blockId)
                {
                    result = Owner.Owner.Blocks[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the connector list that holds the port by its direction and class: data ports
        /// are searched among data connectors, all other classes among event connectors.
        /// </summary>
        private static PortViewModel FindPort(IDesignTimePort port, BlockViewModel block)
        {
            PortViewModel result;
            if (port.Direction == PortDirection.In)
            {
                result = FindPort(port,
                                  port.PortClass == PortClass.DataPort
                                          ? (IList<ConnectorViewModel>) block.InputDataConnectors
                                          : block.InputEventConnectors);
            }
            else
            {
                result = FindPort(port,
                                  port.PortClass == PortClass.DataPort
                                          ? (IList<ConnectorViewModel>) block.OutputDataConnectors
                                          : block.OutputEventConnectors);
            }
            return result;
        }

        private static PortViewModel FindPort(IDesignTimePort port, IList<ConnectorViewModel> ports)
        {
            PortViewModel result = null;
            for (int i = 0; i < ports.Count; ++i)
            {
                if (ports[i].Id == port.Identifier)
                {
                    // The cast assumes every entry in these connector lists is a PortViewModel.
                    result = (PortViewModel) ports[i];
                    break;
                }
            }
            return result;
        }

        private void UpdateSuitableSignalFlags()
        {
            // Clearing first means every call builds the list from scratch, destroying the
            // previous entries.
            ClearPortSuitableSignalFlags();

            ReadOnlyCollection<ISignalFlag> signalFlags = Port.Owner.Owner.SignalFlags;

            // Template grouping decides which foreign flags are visible to this port.
            bool isGrouped = Port.Owner.Owner.IsBlockOnTemplate(Port.Owner);

            //check all possible suitable signalflags
            for (int i = 0; i < signalFlags.Count; ++i)
            {
                ISignalFlag signalFlag = signalFlags[i];

                // A candidate flag must have an owning port on a different block, of the same port
                // class, and with the opposite direction to this port.
                if (signalFlag.OwningPort != null && signalFlag.OwningPort.Owner != Port.Owner &&
                    signalFlag.OwningPort.PortClass == Port.PortClass && signalFlag.OwningPort.Direction != Port.Direction)
                {
                    if (isGrouped)
                    {
                        // On a template, only flags whose owning block shares this block's
                        // template are kept.
                        if (!signalFlag.Owner.AreBlocksOnSameTemplate(signalFlag.OwningPort.Owner, Port.Owner))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Off a template, flags owned by a block that sits on any template are
                        // hidden.
                        if (Port.Owner.Owner.IsBlockOnTemplate(signalFlag.OwningPort.Owner))
                        {
                            continue;
                        }
                    }

                    // check for duplicate signal flags based on id
                    bool isDuplicateSignalFlag = false;
                    // Flags already attached to this port are excluded by id.
                    for (int n = 0; n < SignalFlags.Count; ++n)
                    {
                        if (SignalFlags[n].Id == signalFlag.Id)
                        {
                            isDuplicateSignalFlag = true;
                            break;
                        }
                    }

                    if (!isDuplicateSignalFlag)
                    {
                        //  Ensure compatible dataTypes
                        IDesignTimeDataPort dataPort = Port as IDesignTimeDataPort;
                        // Data ports also require the owning port to be a data port with a
                        // compatible type; event ports skip this check.
                        if (dataPort != null)
                        {
                            IDesignTimeDataPort owningDataPort = signalFlag.OwningPort as IDesignTimeDataPort;
                            if (owningDataPort == null || !dataPort.IsDataTypeCompatibleTo(owningDataPort))
                            {
                                continue;
                            }
                        }

                        // Case-insensitive substring match, so an empty filter keeps every
                        // remaining candidate.
                        if (signalFlag.Name.ToUpperInvariant()
                                      .Contains(_suitableSignalFlagsFilterText.ToUpperInvariant()))
                        {
                            SuitableSignalFlags.Add(new SignalFlagViewModel(this, signalFlag));
                        }
                    }
                }
            }
        }

        private void ClearPortSuitableSignalFlags()
        {
            // remove all suitable signalflags
            for (int i = 0; i < SuitableSignalFlags.Count; ++i)
            {
                // Each entry is destroyed before the list is cleared.
                SuitableSignalFlags[i].Destroy();
            }
            SuitableSignalFlags.Clear();
        }

        private static string ToString(object data)
        {
            // IConvertible values are formatted with the invariant culture, so 1.5 becomes "1.5"
            // under any UI culture; null gives an empty string, and other objects use their own
            // ToString.
            var value = data as IConvertible;
            return value != null ? value.ToString(CultureInfo.InvariantCulture) : data == null ? string.Empty : data.ToString();
        }
    }
}
