/*
 * SignalFlag ties a named, coloured group of design-time ports and connections to one workflow
 * model. Each change to its name, colour, ports or connections marks the owning model dirty and
 * raises the matching change event unless the model's SilentUpdate is set. When a port with
 * direction Out is added, it becomes the OwningPort, and every port in the flag must match it in
 * port class and, for data ports, in data type. Removing the owning port deletes the whole flag,
 * which disconnects its connections and detaches every port.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Container class that represents a single signal flow operation.
    /// </summary>
    public sealed class SignalFlag : ISignalFlag
    {
        /// <summary>
        /// Default color that is assigned to the <see cref="SignalFlag"/>.
        /// </summary>
        public static readonly ProPhotoColor DefaultColor = new ProPhotoColor(72, 209, 204, 255);

        #region Fields

        /// <summary>
        /// Holds connections added through AddConnection; duplicates are rejected there by a
        /// Contains check.
        /// </summary>
        private readonly List<IDesignTimeConnection> _connections;

        private readonly List<IDesignTimePort> _ports;

        private ProPhotoColor _color;

        private string _name;

        private IDesignTimePort _owningPort;

        private readonly IDesignTimeWorkflowModel _owner;

        private readonly Guid _id;

        /// <summary>
        /// AsReadOnly returns a wrapper over the list, so this view always shows the current
        /// contents of _connections without copying.
        /// </summary>
        private readonly ReadOnlyCollection<IDesignTimeConnection> _connectionsView;

        private readonly ReadOnlyCollection<IDesignTimePort> _portsView;

        #endregion

        #region Events

        /// <summary>
        /// Private backing delegates for the public events below; the explicit add/remove accessors
        /// just forward to them.
        /// </summary>
        private event EventHandler<ValueChangedEventArgs<string>> _nameChanged;

        private event EventHandler<ValueChangedEventArgs<ProPhotoColor>> _colorChanged;

        private event EventHandler<ListChangedEventArgs<IDesignTimeConnection>> _connectionsChanged;

        private event EventHandler<ListChangedEventArgs<IDesignTimePort>> _portsChanged;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the <see cref="Name"/> value has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> NameChanged
        {
            add { _nameChanged += value; }
            remove { _nameChanged -= value; }
        }

        /// <summary>
        /// Occurs when the <see cref="Color"/> value has been changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<ProPhotoColor>> ColorChanged
        {
            add { _colorChanged += value; }
            remove { _colorChanged -= value; }
        }

        /// <summary>
        /// Occurs when the <see cref="Connections"/> collection has been changed (i.e., items added/removed).
        /// </summary>
        public event EventHandler<ListChangedEventArgs<IDesignTimeConnection>> ConnectionsChanged
        {
            add { _connectionsChanged += value; }
            remove { _connectionsChanged -= value; }
        }

        /// <summary>
        /// Occurs when the <see cref="Ports"/> collection has been changed (i.e., items added/removed).
        /// </summary>
        public event EventHandler<ListChangedEventArgs<IDesignTimePort>> PortsChanged
        {
            add { _portsChanged += value; }
            remove { _portsChanged -= value; }
        }

        #endregion

        #region Constructors

        internal SignalFlag(IDesignTimeWorkflowModel owner, string name)
            : this(owner, Guid.NewGuid(), name, DefaultColor)
        {
        }

        internal SignalFlag(IDesignTimeWorkflowModel owner, Guid id, string name)
            : this(owner, id, name, DefaultColor)
        {
        }

        /// <summary>
        /// _owner is assigned before Name and Color because both setters write Owner.IsDirty.
        /// Assigning a non-null name therefore marks the owner dirty while the flag is still being
        /// constructed.
        /// </summary>
        internal SignalFlag(IDesignTimeWorkflowModel owner, Guid id, string name, ProPhotoColor color)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));

            _owner = owner;
            _id = id;
            Name = name;
            // Builds a new ProPhotoColor from the R, G, B and A channels of the argument rather
            // than assigning it directly.
            Color = new ProPhotoColor(color.R, color.G, color.B, color.A);

            _connections = new List<IDesignTimeConnection>();
            _connectionsView = _connections.AsReadOnly();
            _ports = new List<IDesignTimePort>();
            _portsView = _ports.AsReadOnly();
        }

        #endregion

        #region ISignalFlag Members

        public IDesignTimeWorkflowModel Owner => _owner;

        public Guid Id => _id;

        public string Name
        {
            get { return _name; }
            set
            {
                // Assigning the current value does nothing. No dirty flag is set and no event is
                // raised, and this includes assigning null when the name is already null.
                if (value != _name)
                {
                    var oldName = _name;
                    _name = value;

                    Owner.IsDirty = true;

                    if (!Owner.SilentUpdate)
                        _nameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, _name));
                }
            }
        }

        public ProPhotoColor Color
        {
            get { return _color; }
            set
            {
                if (value != _color)
                {
                    var oldColor = _color;
                    _color = value;

                    Owner.IsDirty = true;

                    if (!Owner.SilentUpdate)
                        _colorChanged?.Invoke(this, new ValueChangedEventArgs<ProPhotoColor>(oldColor, _color));
                }
            }
        }

        public ReadOnlyCollection<IDesignTimeConnection> Connections => _connectionsView;

        public ReadOnlyCollection<IDesignTimePort> Ports => _portsView;

        public IDesignTimePort OwningPort
        {
            get { return _owningPort; }
            // Before the owning port is replaced, every existing port except the new owner is
            // checked against it. The first mismatch throws, and _owningPort then keeps its old
            // value.
            private set
            {
                for (var i = 0; i < _ports.Count; i++)
                {
                    var port = _ports[i];
                    if (value != port)
                        SetPortClassAndType(port, value);
                }

                _owningPort = value;
            }
        }

        public void Delete()
        {
            // Each connection is removed from its InPort. The list is then cleared here rather
            // than through RemoveConnection, so no per-item Remove events are raised.
            for (var i = 0; i < _connections.Count; i++)
            {
                var connection = _connections[i];
                connection.InPort.Disconnect(connection);
            }
            _connections.Clear();

            // Iterates over a copy, so the loop is not affected if RemoveSignalFlag changes
            // _ports.
            var ports = new List<IDesignTimePort>(_ports);
            for (var i = 0; i < ports.Count; i++)
            {
                var port = ports[i];
                port.RemoveSignalFlag(Id);
            }
            _owningPort = null;
            _ports.Clear();

            if (!Owner.SilentUpdate)
            {
                // Both notifications use ListAction.Clear with null old and new item arrays, so
                // subscribers cannot tell from the event which items were removed.
                _connectionsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimeConnection>(null, null, ListAction.Clear));
                _portsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimePort>(null, null, ListAction.Clear));
            }
        }

        #endregion

        #region Methods

        public void AddConnection(IDesignTimeConnection connection)
        {
            // The dirty flag and the Add event occur only when the connection is not already
            // present.
            if (!_connections.Contains(connection))
            {
                Owner.IsDirty = true;

                _connections.Add(connection);

                if (!Owner.SilentUpdate)
                    _connectionsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimeConnection>(null, new[] { connection }, ListAction.Add));
            }
        }

        public void RemoveConnection(IDesignTimeConnection connection)
        {
            if (_connections.Remove(connection))
            {
                Owner.IsDirty = true;

                if (!Owner.SilentUpdate)
                    _connectionsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimeConnection>(new[] { connection }, null, ListAction.Remove));
            }
        }

        public void AddPort(IDesignTimePort port)
        {
            // A port is validated against the current owner before the duplicate check, so an
            // incompatible port throws even if it is already in the list.
            if (OwningPort != null)
                SetPortClassAndType(port, OwningPort);

            if (!_ports.Contains(port))
            {
                Owner.IsDirty = true;

                _ports.Add(port);

                // The port is added to _ports before OwningPort is set. The setter therefore also
                // visits the new port but skips it because it equals the new owner. A later Out
                // port replaces an earlier owner after all other ports pass validation.
                if (port.Direction == PortDirection.Out)
                    OwningPort = port;

                if (!Owner.SilentUpdate)
                    _portsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimePort>(null, new[] { port }, ListAction.Add));
            }
        }

        public void RemovePort(IDesignTimePort port)
        {
            // Removing the owning port removes the whole flag through Delete. That clears all
            // ports and connections and raises Clear events instead of a single Remove event.
            if (port == _owningPort)
            {
                Delete();
                return;
            }

            if (_ports.Remove(port))
            {
                // The port is told to drop this flag only after it has actually been removed from
                // _ports.
                port.RemoveSignalFlag(Id);

                Owner.IsDirty = true;

                if (!Owner.SilentUpdate)
                    _portsChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimePort>(new[] { port }, null, ListAction.Remove));
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Throws ArgumentException when the port classes differ. For example, an owner of one
        /// class and a port of another class are rejected before any data-type check is made.
        /// </summary>
        private void SetPortClassAndType(IDesignTimePort port, IDesignTimePort owner)
        {
            if (owner.PortClass != port.PortClass)
                throw new ArgumentException($"Signal flag with ID = '{Id}' and name = '{Name}': port with class '{owner.PortClass}' cannot be connected via signal flag to port of class '{port.PortClass}'.", nameof(port));
            
            var dataPort = port as IDesignTimeDataPort;
            if(dataPort != null)
            {
                // If port is a data port, owner is cast to IDesignTimeDataPort, and compatibility
                // is then decided by the owner's IsDataTypeCompatibleTo.
                var dataOwner = (IDesignTimeDataPort)owner;
                if (!dataOwner.IsDataTypeCompatibleTo(dataPort))
                    throw new ArgumentException($"Signal flag with ID = '{Id}' and name = '{Name}': port with data type '{dataOwner.CurrentDataType}' cannot be connected via signal flag to port with data type '{dataPort.CurrentDataType}'.", nameof(port));
            }
        }

        #endregion
    }
}
