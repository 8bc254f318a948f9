using System;
using System.Windows.Media;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;
using Sympholight.Common.Utils;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// View model of a wire of the workflow editor: a <see cref="IDesignTimeConnection" /> drawn
    /// from the output connector of one block to the input connector of another.
    /// </summary>
    public sealed class ConnectionViewModel : AbstractModelBase, IDisposable
    {
        private readonly TabViewModel _owner;
        private readonly IDesignTimeConnection _connection;
        private ConnectorViewModel _sourceConnector;
        private ConnectorViewModel _destConnector;
        private Color _color;
        private bool _isSelected;
        private bool _isDisposed;

        public ConnectionViewModel(TabViewModel owner, IDesignTimeConnection connection)
        {
            _owner = owner;
            _connection = connection;
            if (_connection != null)
            {
                _connection.ColorChanged += HandleColorChanged;
            }
        }

        public TabViewModel Owner
        {
            get { return _owner; }
        }

        public IDesignTimeConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Connector the wire starts at (an output).
        /// </summary>
        public ConnectorViewModel SourceConnector
        {
            get { return _sourceConnector; }
            set
            {
                if (value == _sourceConnector)
                    return;
                _sourceConnector?.Detach(this);
                _sourceConnector = value;
                _sourceConnector?.Attach(this);
                OnPropertyChanged(nameof(SourceConnector));
            }
        }

        /// <summary>
        /// Connector the wire ends at (an input).
        /// </summary>
        public ConnectorViewModel DestConnector
        {
            get { return _destConnector; }
            set
            {
                if (value == _destConnector)
                    return;
                _destConnector?.Detach(this);
                _destConnector = value;
                _destConnector?.Attach(this);
                OnPropertyChanged(nameof(DestConnector));
            }
        }

        public Color Color
        {
            get { return _color; }
            set { if (value != _color) { _color = value; OnPropertyChanged(nameof(Color)); } }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (value != _isSelected) { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); } }
        }

        /// <summary>
        /// Detaches the wire from its connectors and from its model.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            if (_connection != null)
            {
                _connection.ColorChanged -= HandleColorChanged;
            }
            SourceConnector = null;
            DestConnector = null;
        }

        private void HandleColorChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e)
        {
            Color = ProPhotoHelper.ToColor(e.NewValue);
        }
    }
}
