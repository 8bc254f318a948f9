using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Base of the view models that a wire can end on: the ports (<see cref="PortViewModel" />)
    /// and the properties (<see cref="PropertyViewModel" />) of a block. It holds the texts shown
    /// beside the connector and the wires attached to it.
    /// </summary>
    public abstract class ConnectorViewModel : AbstractModelBase, IDisposable
    {
        private readonly BlockViewModel _owner;
        private readonly string _id;
        private readonly List<ConnectionViewModel> _attachedConnections = new List<ConnectionViewModel>();
        private string _name;
        private string _prefix;
        private string _postfix;
        private string _value;

        protected ConnectorViewModel(BlockViewModel owner, string id)
        {
            _owner = owner;
            _id = id;
        }

        /// <summary>
        /// The block the connector belongs to.
        /// </summary>
        public BlockViewModel Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Identifier of the port or property in its block.
        /// </summary>
        public string Id
        {
            get { return _id; }
        }

        public abstract ConnectorType Type { get; }

        public abstract PortDataType DataType { get; }

        public virtual bool IsConnectable
        {
            get { return false; }
        }

        public string Name
        {
            get { return _name; }
            set { if (value != _name) { _name = value; OnPropertyChanged(nameof(Name)); } }
        }

        public string Prefix
        {
            get { return _prefix; }
            set { if (value != _prefix) { _prefix = value; OnPropertyChanged(nameof(Prefix)); } }
        }

        public string Postfix
        {
            get { return _postfix; }
            set { if (value != _postfix) { _postfix = value; OnPropertyChanged(nameof(Postfix)); } }
        }

        /// <summary>
        /// Current value as text.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { if (value != _value) { _value = value; OnPropertyChanged(nameof(Value)); } }
        }

        /// <summary>
        /// Wires that start or end on this connector.
        /// </summary>
        public IList<ConnectionViewModel> AttachedConnections
        {
            get { return _attachedConnections.AsReadOnly(); }
        }

        /// <summary>
        /// True while at least one wire is attached.
        /// </summary>
        public bool IsConnected
        {
            get { return _attachedConnections.Count > 0; }
        }

        public virtual void Dispose()
        {
            RemoveEventHandler();
        }

        internal void Attach(ConnectionViewModel connection)
        {
            if (!_attachedConnections.Contains(connection))
            {
                _attachedConnections.Add(connection);
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        internal void Detach(ConnectionViewModel connection)
        {
            if (_attachedConnections.Remove(connection))
            {
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        /// <summary>
        /// Removes the handlers the connector attached to its model.
        /// </summary>
        protected abstract void RemoveEventHandler();

        protected void HandleItemDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            Name = e.NewValue;
        }

        protected void HandleItemPrefixChanged(object sender, ValueChangedEventArgs<string> e)
        {
            Prefix = e.NewValue;
        }

        protected void HandleItemPostfixChanged(object sender, ValueChangedEventArgs<string> e)
        {
            Postfix = e.NewValue;
        }
    }
}
