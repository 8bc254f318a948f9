using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// View model of a block of the workflow editor: a <see cref="IDesignTimeBlock" /> with its
    /// ports sorted into input/output and data/event connectors, and its properties.
    /// </summary>
    public sealed class BlockViewModel : AbstractModelBase, IDisposable
    {
        private readonly TabViewModel _owner;
        private readonly IDesignTimeBlock _block;
        private readonly ObservableCollection<ConnectorViewModel> _inputDataConnectors = new ObservableCollection<ConnectorViewModel>();
        private readonly ObservableCollection<ConnectorViewModel> _outputDataConnectors = new ObservableCollection<ConnectorViewModel>();
        private readonly ObservableCollection<ConnectorViewModel> _inputEventConnectors = new ObservableCollection<ConnectorViewModel>();
        private readonly ObservableCollection<ConnectorViewModel> _outputEventConnectors = new ObservableCollection<ConnectorViewModel>();
        private readonly ObservableCollection<ConnectorViewModel> _properties = new ObservableCollection<ConnectorViewModel>();
        private string _displayName;
        private double _x;
        private double _y;
        private bool _isSelected;
        private bool _isDisposed;

        public BlockViewModel(TabViewModel owner, IDesignTimeBlock block)
        {
            _owner = owner;
            _block = block;
            _displayName = block.DisplayName;
            _x = block.X;
            _y = block.Y;

            block.DisplayNameChanged += HandleDisplayNameChanged;
            block.BlockPositionXChanged += HandlePositionXChanged;
            block.BlockPositionYChanged += HandlePositionYChanged;
            block.PortsChanged += HandlePortsChanged;
            block.PropertiesChanged += HandlePropertiesChanged;

            CreatePorts();
            CreateProperties();
        }

        public TabViewModel Owner
        {
            get { return _owner; }
        }

        public IDesignTimeBlock Block
        {
            get { return _block; }
        }

        public Guid Id
        {
            get { return _block.Id; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            private set { if (value != _displayName) { _displayName = value; OnPropertyChanged(nameof(DisplayName)); } }
        }

        public double X
        {
            get { return _x; }
            private set { if (value != _x) { _x = value; OnPropertyChanged(nameof(X)); } }
        }

        public double Y
        {
            get { return _y; }
            private set { if (value != _y) { _y = value; OnPropertyChanged(nameof(Y)); } }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (value != _isSelected) { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); } }
        }

        public ObservableCollection<ConnectorViewModel> InputDataConnectors
        {
            get { return _inputDataConnectors; }
        }

        public ObservableCollection<ConnectorViewModel> OutputDataConnectors
        {
            get { return _outputDataConnectors; }
        }

        public ObservableCollection<ConnectorViewModel> InputEventConnectors
        {
            get { return _inputEventConnectors; }
        }

        public ObservableCollection<ConnectorViewModel> OutputEventConnectors
        {
            get { return _outputEventConnectors; }
        }

        public ObservableCollection<ConnectorViewModel> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// The port view model with the given identifier, or null.
        /// </summary>
        public PortViewModel FindPort(string identifier)
        {
            return FindPort(_inputDataConnectors, identifier) ?? FindPort(_outputDataConnectors, identifier)
                   ?? FindPort(_inputEventConnectors, identifier) ?? FindPort(_outputEventConnectors, identifier);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            _block.DisplayNameChanged -= HandleDisplayNameChanged;
            _block.BlockPositionXChanged -= HandlePositionXChanged;
            _block.BlockPositionYChanged -= HandlePositionYChanged;
            _block.PortsChanged -= HandlePortsChanged;
            _block.PropertiesChanged -= HandlePropertiesChanged;
            DisposePorts();
            DisposeAll(_properties);
        }

        private static PortViewModel FindPort(ObservableCollection<ConnectorViewModel> ports, string identifier)
        {
            for (int i = 0; i < ports.Count; ++i)
            {
                if (ports[i].Id == identifier)
                {
                    return ports[i] as PortViewModel;
                }
            }
            return null;
        }

        private void CreatePorts()
        {
            for (int i = 0; i < _block.Ports.Count; ++i)
            {
                IDesignTimePort port = _block.Ports[i];
                bool isData = port.PortClass == PortClass.DataPort;
                ObservableCollection<ConnectorViewModel> list = port.Direction == PortDirection.In
                        ? (isData ? _inputDataConnectors : _inputEventConnectors)
                        : (isData ? _outputDataConnectors : _outputEventConnectors);
                list.Add(new PortViewModel(port, this));
            }
        }

        private void CreateProperties()
        {
            for (int i = 0; i < _block.Properties.Count; ++i)
            {
                _properties.Add(new PropertyViewModel(_block.Properties[i], this));
            }
        }

        private void DisposePorts()
        {
            DisposeAll(_inputDataConnectors);
            DisposeAll(_outputDataConnectors);
            DisposeAll(_inputEventConnectors);
            DisposeAll(_outputEventConnectors);
        }

        private static void DisposeAll(ObservableCollection<ConnectorViewModel> connectors)
        {
            for (int i = 0; i < connectors.Count; ++i)
            {
                connectors[i].Dispose();
            }
            connectors.Clear();
        }

        private void HandlePortsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The port lists are rebuilt; wires of the new port view models are found again
            // through the model's connections.
            DisposePorts();
            CreatePorts();
        }

        private void HandlePropertiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DisposeAll(_properties);
            CreateProperties();
        }

        private void HandleDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            DisplayName = e.NewValue;
        }

        private void HandlePositionXChanged(object sender, ValueChangedEventArgs<double> e)
        {
            X = e.NewValue;
        }

        private void HandlePositionYChanged(object sender, ValueChangedEventArgs<double> e)
        {
            Y = e.NewValue;
        }
    }
}
