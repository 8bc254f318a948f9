using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    using log4net;
    using SympholightCore.Workflow.Model.Descriptors;
    using SympholightCore.Workflow.Persistence;

    /// <summary>
    /// Represents a entry or an exit point of a block
    /// </summary>
    public abstract class DesignTimePort : InterchangeableInputContent, IDesignTimePort
    {
        /// <summary>
        /// Gets the port descriptor.
        /// </summary>
        public IPortDescriptor PortDescriptor { get; }

        /// <summary>
        /// Gets the port direction.
        /// </summary>
        public PortDirection Direction => PortDescriptor.Direction;

        /// <summary>
        /// Gets the port class (data or analog).
        /// </summary>
        public PortClass PortClass => PortDescriptor.PortClass;

        /// <summary>
        /// Gets the port attributes.
        /// </summary>
        public IReadOnlyCollection<IPortAttribute> Attributes => _attributes;
        
        /// <summary>
        /// Gets the connections connected to this port.
        /// </summary>
        public ReadOnlyCollection<IDesignTimeConnection> Connections { get; }

        /// <summary>
        /// Gets all the SignalFlag identifiers contained in this port.
        /// </summary>
        public ReadOnlyCollection<Guid> SignalFlags 
        {
            // The read-only wrapper is created once on first access and follows later changes to
            // the list.
            get { return _signalFlagIdReadOnly ?? (_signalFlagIdReadOnly = _signalFlagIdList.AsReadOnly()); } 
        }

        /// <summary>
        /// Gets a value indicating whether this port is connected to at least one other port.
        /// </summary>
        public bool IsConnected => _connections.Count > 0;

        /// <summary>
        /// Occurs when connections are added or removed.
        /// </summary>
        public event EventHandler<ListChangedEventArgs<IDesignTimeConnection>> ConnectionsChanged;
        
        /// <summary>
        /// Occurs when the list of <see cref="ISignalFlag"/> IDs in this port has been changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler SignalFlagListChanged;

        /// <summary>
        /// Occurs when an attribute on this port changes.
        /// </summary>
        public event EventHandler<AttributeChangedEventArgs> AttributeChanged;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignTimePort"/> class.
        /// </summary>
        /// <param name="portDescriptor">The port descriptor.</param>
        /// <param name="owner">The port owner or null if none.</param>
        protected DesignTimePort(IPortDescriptor portDescriptor, IDesignTimeBlock owner)
            : base(owner, portDescriptor.Identifier, portDescriptor.DisplayName)
        {
            // The owner must not be null here even though the parameter text allows it; its Owner
            // is cached as the model used by OnConnected and OnDisconnected.
            _owningModel = owner.Owner;
            PortDescriptor = portDescriptor;
            _connections = new List<IDesignTimeConnection>();
            Connections = _connections.AsReadOnly();
            
            // Get the attributes.
            _attributes = portDescriptor.Attributes;
            // Null slots are skipped; the array is the descriptor's own, so its attributes report
            // to this port.
            for (int j = 0; j < _attributes.Length; j++)
            {
                if (_attributes[j] != null)
                {
                    _attributes[j].AttributeChanged += AttributeChangedHandler;    
                }
            }
        }

        #endregion

        /// <summary>
        /// Indicates whether target port has an attribute on a specified ID.
        /// </summary>
        /// <param name="id">The attribute ID you want to check.</param>
        /// <returns>true if the port has an attribute of the specified ID.</returns>
        public bool HasAttribute(int id)
        {
            // Attribute ids index straight into the descriptor's array; slots may be null, so a
            // valid index alone does not mean the attribute exists. Negative or too-large ids give
            // false.
            return 0 <= id && id < _attributes.Length && _attributes[id] != null;
        }

        /// <summary>
        /// Gets an attribute on this port.
        /// </summary>
        /// <param name="id">The id of the attribute you want to obtain.</param>
        /// <returns>The attribute on the specified id or null if none.</returns>
        public IPortAttribute GetAttribute(int id)
        {
            // Out-of-range ids return null instead of throwing, as do empty slots.
            return 0 <= id && id < _attributes.Length ? _attributes[id] : null;
        }

        /// <summary>
        /// Requests connection to this port.
        /// </summary>
        /// <param name="sourcePort">The source port.</param>
        /// <returns>True if connection to this port was confirmed.</returns>
        public Connectable RequestConnect(IDesignTimePort sourcePort)
        {
            return CheckConnect(sourcePort);
        }

        /// <summary>
        /// Connects the two ports together.
        /// </summary>
        /// <param name="targetPort">The port to connect this port into.</param>
        /// <returns>The connection object if the operation succeeds; null otherwise.</returns>
        public IDesignTimeConnection Connect(IDesignTimePort targetPort)
        {
            return Connect(targetPort, Guid.Empty);
        }

        /// <summary>
        /// Connects the two ports together by the given SignalFlag.
        /// Will not overwrite an existing SignalFlag
        /// </summary>
        /// <param name="targetPort">The port to connect this port into.</param>
        /// <param name="signalFlagId">The unique ID of an existing SignalFlag.</param>
        /// <returns>The connection object if the operation succeeds; null otherwise.</returns>
        public IDesignTimeConnection Connect(IDesignTimePort targetPort, Guid signalFlagId)
        {
            IDesignTimeConnection connection = null;

            Connectable connectable = CheckConnect(targetPort);
            // Both ends must agree: this port checks the target, then the target checks this port
            // through its own CheckConnect, which a subclass may override. Any result other than
            // Yes from this port's check yields no connection.
            if (connectable != Connectable.No && targetPort.RequestConnect(this) != Connectable.No)
            {
                if (connectable == Connectable.Yes)
                {
                    // The connection is always built as (in-side port, out-side port), whichever
                    // end started the call, so InPort and OutPort keep their meaning for
                    // CheckConnect and Disconnect.
                    connection = (PortDescriptor.Direction & PortDirection.In) != 0
                        ? new DesignTimeConnection(this, targetPort, signalFlagId)
                        : new DesignTimeConnection(targetPort, this, signalFlagId);
                }

                if (connection != null)
                {
                    // Only the calling port raises ConnectionsChanged; the target records the same
                    // connection with raiseEvent false, so one link gives one event. The model is
                    // marked dirty only on the calling side.
                    OnConnected(connection, true);
                    ((DesignTimePort) targetPort).OnConnected(connection, false);
                }
            }
            return connection;
        }
        /// <summary>
        /// Loads the persistent port.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="logTarget">Log target to indicate issues</param>
        public virtual bool LoadPersistentPort(IPersistentWorkflowPort source, ILog logTarget = null)
        {
            // An empty or null saved name falls back to the descriptor's display name.
            DisplayName = string.IsNullOrEmpty(source.DisplayName) ? PortDescriptor.DisplayName : source.DisplayName;
            
            // get all the attributes from the model
            if (source.Attributes != null)
            {
                for (int i = 0; i < source.Attributes.Count; i++)
                {
                    IPersistentWorkflowModelAttribute persistedAttribute = source.Attributes[i];
                    // Persisted attributes whose name maps to no slot on this port are skipped
                    // without a message.
                    int attrId = PortAttribute.GetAttributeId(persistedAttribute.Name);
                    IPortAttribute targetAttribute = GetAttribute(attrId);
                    
                    if (targetAttribute != null)
                    {
                        targetAttribute.ValueText = persistedAttribute.Value;
                    }
                }
            }

            if (source.SignalFlags != null)
            {
                for (int f = 0; f < source.SignalFlags.Count; f++)
                {
                    // Ids already present are not re-added or re-announced, but the flag is still
                    // given this port on every pass.
                    if (!_signalFlagIdList.Contains(source.SignalFlags[f]))
                    {
                        _signalFlagIdList.Add(source.SignalFlags[f]);
                        // In silent mode the model is left clean and no list event is raised, so
                        // loading does not mark the design as edited.
                        if (!Owner.Owner.SilentUpdate)
                        {
                            Owner.Owner.IsDirty = true;
                            SignalFlagListChanged?.Invoke(this,
                                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                    new List<Guid> { source.SignalFlags[f] }));
                        }
                    }

                    ISignalFlag flag = Owner.Owner.GetSignalFlag(source.SignalFlags[f]);
                    if (flag != null)
                    {
                        flag.AddPort(this);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes all the connections.
        /// </summary>
        public void Disconnect()
        {
            // Walking backwards because each Disconnect removes the entry from _connections; a
            // forward index would skip items.
            for (int c = _connections.Count - 1; c >= 0; c--)
            {
                Disconnect(_connections[c]);
            }
        }

        /// <summary>
        /// Deletes all the connections to a particular port.
        /// </summary>
        /// <param name="targetPort">The port to disconnect from this.</param>
        public void Disconnect(IDesignTimePort targetPort)
        {
            // Backwards for the same reason: removed connections shift later entries down.
            for (int c = _connections.Count - 1; c >= 0; c--)
            {
                IDesignTimeConnection connection = _connections[c];
                if (connection.InPort == targetPort || connection.OutPort == targetPort)
                {
                    Disconnect(connection);
                }
            }
        }

        /// <summary>
        /// Deletes the specified connection if contained in this port.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void Disconnect(IDesignTimeConnection connection)
        {
            // The other end is told first, then this port; each end removes the connection from
            // its own list and raises its own ConnectionsChanged.
            IDesignTimePort otherPort = connection.InPort == this ? connection.OutPort : connection.InPort;
            ((DesignTimePort) otherPort).OnDisconnected(connection);
            OnDisconnected(connection);
        }

        /// <summary>
        /// Creates the signal flag and attaches it to the given port.
        /// </summary>
        /// <param name="name">The signal flag name</param>
        /// <returns>
        /// The signal flag.
        /// </returns>
        public ISignalFlag CreateSignalFlag(string name)
        {
            var flag = Owner.Owner.CreateSignalFlag(name);
            // Unlike AddSignalFlag there is no duplicate check, since the model has just created a
            // fresh id.
            _signalFlagIdList.Add(flag.Id);

            if (!Owner.Owner.SilentUpdate)
            {
                Owner.Owner.IsDirty = true;
                SignalFlagListChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                        new List<Guid> { flag.Id }));
            }

            flag.AddPort(this);
            return flag;
        }

        /// <summary>
        /// Adds the signal flag.
        /// if the signal flag does not exists returns null
        /// </summary>
        /// <param name="signalFlagId">The signal flag id.</param>
        /// <returns>The signal flag if exists.</returns>
        public ISignalFlag AddSignalFlag(Guid signalFlagId)
        {
            var flag = Owner.Owner.GetSignalFlag(signalFlagId);
            if (flag != null)
            {
                if (!_signalFlagIdList.Contains(signalFlagId))
                {
                    _signalFlagIdList.Add(signalFlagId);
                    if (!Owner.Owner.SilentUpdate)
                    {
                        Owner.Owner.IsDirty = true;
                        SignalFlagListChanged?.Invoke(this,
                            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                new List<Guid> { signalFlagId }));
                    }
                }
                // Connecting from the flag's owning port gives the link the flag id; if the ports
                // cannot connect, the id stays in the list with no connection.
                flag.OwningPort.Connect(this, signalFlagId);
            }
            
            return flag;
        }

        /// <summary>
        /// Removes the signal flag from this port. 
        /// Also deletes the flag if this port is the owner of the flag.
        /// </summary>
        /// <param name="id">The id on the signal flag to be deleted.</param>
        /// <returns> <c>true</c> if the flag belonged to this port.</returns>
        public bool RemoveSignalFlag(Guid id)
        {
            var isRemoved = false;
            // Only the first matching id is handled; the loop breaks after it, so the list is
            // expected to hold each id at most once.
            for(var f = 0; f < _signalFlagIdList.Count; f++)
            {
                var sigFlag = _signalFlagIdList[f];
                if (sigFlag == id)
                {
                    _signalFlagIdList.RemoveAt(f);
                    isRemoved = true;

                    if (!Owner.Owner.SilentUpdate)
                    {
                        Owner.Owner.IsDirty = true;
                        SignalFlagListChanged?.Invoke(this,
                            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                new List<Guid> { sigFlag }));
                    }

                    var flag = Owner.Owner.GetSignalFlag(sigFlag);
                    if (flag != null)
                    {
                        flag.RemovePort(this);
                        // The flag is deleted from the model only when this port owns it and no
                        // ports remain after this one is removed.
                        if (flag.OwningPort == this)
                        {
                            // Check if this flag is orphan
                            if (flag.Ports.Count == 0)
                            {
                                Owner.Owner.RemoveSignalFlag(flag.Id);
                            }
                        }
                    }

                    // Remove the associated connection
                    for (var c = 0; c < Connections.Count; c++)
                    {
                        var conn = Connections[c];
                        if (conn.SignalFlagId != sigFlag) continue;
                        
                        Disconnect(conn);
                        flag?.RemoveConnection(conn);
                        break;
                    }
                    break;
                }
            }

            return isRemoved;
        }

        /// <summary>
        /// Gets the <see cref="ISignalFlag"/> for the given identifier if contained in this port.
        /// </summary>
        /// <param name="id">The ID of the flag to be found.</param>
        /// <returns>The <see cref="ISignalFlag"/> if contained; null otherwise</returns>
        public ISignalFlag GetSignalFlag(Guid id)
        {
            ISignalFlag sigFlag = null;

            for (int f = 0; f < _signalFlagIdList.Count; f++)
            {
                if (_signalFlagIdList[f] == id)
                {
                    sigFlag = Owner.Owner.GetSignalFlag(_signalFlagIdList[f]);
                    break;
                }
            }
            return sigFlag;
        }

        /// <summary>
        /// Determines whether another port accepts a connection from this port.
        /// </summary>
        /// <param name="targetPort">The port to comprove the connection.</param>
        /// <returns>A <see cref="Connectable"/> value confirming the connection.</returns>
        public virtual Connectable CheckConnect(IDesignTimePort targetPort)
        {
            Connectable retVal = Connectable.No;
            if (targetPort != null)
            {
                retVal = targetPort != this &&
                         targetPort.Owner != this.Owner &&
                         targetPort.PortDescriptor.PortClass == this.PortDescriptor.PortClass &&
                         targetPort.PortDescriptor.Direction != this.PortDescriptor.Direction
                    ? Connectable.Yes
                    : Connectable.No;

                if (retVal == Connectable.Yes)
                {
                    if ((PortDescriptor.Direction & PortDirection.In) != 0)
                    {
                        for (int c = 0; c < _connections.Count; c++)
                        {
                            if (targetPort == _connections[c].OutPort)
                            {
                                retVal = Connectable.No;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int c = 0; c < _connections.Count; c++)
                        {
                            if (targetPort == _connections[c].InPort)
                            {
                                retVal = Connectable.No;
                                break;
                            }
                        }
                    }
                }
            }

            // Yes only when the target is a different port on a different block, has the same port
            // class and the opposite direction, and is not already linked to this port in the
            // matching role. A null target gives No.
            return retVal;
        }

        #region Private methods

        /// <summary>
        /// Called when the port is connected to another port.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="raiseEvent">if set to <c>true</c> [raise event].</param>
        private void OnConnected(IDesignTimeConnection connection, bool raiseEvent = true)
        {
            // add signal flag to this port's list if missing
            if (connection.SignalFlagId != Guid.Empty)
            {
                if (!_signalFlagIdList.Contains(connection.SignalFlagId))
                {
                    _signalFlagIdList.Add(connection.SignalFlagId);
                    if (!Owner.Owner.SilentUpdate)
                    {
                        Owner.Owner.IsDirty = true;
                        SignalFlagListChanged?.Invoke(this,
                            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                new List<Guid> { connection.SignalFlagId }));
                    }
                }

                // A non-empty flag id must already be in the model and in this port's list, which
                // the block above ensures; otherwise this throws before the connection is added to
                // _connections, so nothing is half-recorded.
                var flag = GetSignalFlag(connection.SignalFlagId);
                if (flag == null)
                    throw new InvalidOperationException($"Signal Flag with id {connection.SignalFlagId} is not in the model dictionary");
                
                flag.AddConnection(connection);
                // Input ports can have multiple connections with the same sig flag,
                // so need to add them to the SigFlags list.
                flag.AddPort(this);
            }

            _connections.Add(connection);

            // Non-short-circuit & still gives false when raiseEvent is false, so the target end
            // neither raises the event nor marks the model dirty.
            if (!_owningModel.SilentUpdate & raiseEvent)
            {
                RaiseConnectionChanged(null, new[] { connection }, ListAction.Add);

                _owningModel.IsDirty = true;
            }
        }

        /// <summary>
        /// Called when the port is disconnected from another port.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private void OnDisconnected(IDesignTimeConnection connection)
        {
            // A connection this port does not hold still has its flag cleanup run below, so
            // Disconnect on an unrelated connection can still change flag state.
            if (_connections.Remove(connection) && !_owningModel.SilentUpdate)
            {
                RaiseConnectionChanged(new[] { connection }, null, ListAction.Remove);
                _owningModel.IsDirty = true;
            }

            if (Guid.Empty != connection.SignalFlagId)
            {
                var flag = Owner.Owner.GetSignalFlag(connection.SignalFlagId);
                flag?.RemoveConnection(connection);

                // Input ports can have multiple connections with the same sig flag,
                // so need to remove them on disconnect
                if (Direction == PortDirection.In)
                    RemoveSignalFlag(connection.SignalFlagId);
            }
        }
        
        // this does not check if model is silent, leaving this check outside
        private void RaiseConnectionChanged(IList<IDesignTimeConnection> added,
                                            IList<IDesignTimeConnection> removed,
                                            ListAction type)
        {
            ConnectionsChanged?.Invoke(this,
                new ListChangedEventArgs<IDesignTimeConnection>(added, removed, type));
        }

        /// <summary>
        /// Called when any of this attributes changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AttributeChangedHandler(object sender, System.EventArgs e)
        {
            // Attribute edits mark the model dirty even during silent updates, unlike flag and
            // connection changes.
            Owner.Owner.IsDirty = true;
            var attr = (IPortAttribute)sender;
            AttributeChanged?.Invoke(this, new AttributeChangedEventArgs(attr));
        }

        #endregion

        #region Non-API members

        private readonly List<IDesignTimeConnection> _connections;
        private readonly IDesignTimeWorkflowModel _owningModel;
        protected IPortAttribute[] _attributes;
        private readonly List<Guid> _signalFlagIdList = new List<Guid>();
        private ReadOnlyCollection<Guid> _signalFlagIdReadOnly;
        #endregion
    }
}
