using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Abstracts a property accessor of a property descriptor.
    /// </summary>
    public class BusPropertyProxy : DeviceDataProxy
    {
        /// <summary>
        /// The system model
        /// </summary>
        private readonly ISystemModel _systemModel;
        
        /// <summary>
        /// The system device
        /// </summary>
        private readonly ISystemDevice _systemDevice;

        /// <summary>
        /// The address editor
        /// </summary>
        private readonly AddressEditor _addressEditor;

        /// <summary>
        /// The wire model
        /// </summary>
        private readonly WireModel _wireModel;

        /// <summary>
        /// The target bus interface.
        /// </summary>
        private readonly Torverex.Devices.Contracts.Internal.Configuration.IBusInterface _target;
        
        /// <summary>
        /// Kept as given at construction; the proxy itself never reads it, it only exposes it
        /// through BusType.
        /// </summary>
        private readonly BusType _busType;
        /// <summary>
        /// Null while the target interface has no bus connection; otherwise wraps the currently
        /// connected bus.
        /// </summary>
        private BusValueAccessorSpec _value;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BusPropertyProxy"/> class.
        /// </summary>
        /// <param name="systemDevice">The system device.</param>
        /// <param name="target">The target.</param>
        /// <param name="type"></param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="addressEditor">The address editor.</param>
        public BusPropertyProxy(ISystemDevice systemDevice, Torverex.Devices.Contracts.Internal.Configuration.IBusInterface target, BusType type, ISystemModel systemModel, AddressEditor addressEditor, WireModel wireModel)
        {
            _systemDevice = systemDevice;
            _systemModel = systemModel;
            // Connect and disconnect share one handler, which filters by bus interface so that
            // events for other interfaces are ignored.
            _systemModel.DeviceConnected += OnBusRoleConnectionChanged;
            _systemModel.DeviceDisconnected += OnBusRoleConnectionChanged;
            // After a topology load the bus connection may differ from the one seen at
            // construction, so the value is rebuilt then.
            _systemModel.UpdateEnded += SystemModelLoaded;

           
            _addressEditor = addressEditor;
            _wireModel = wireModel;
            _target= target;

            // Either the connection or its bus can be null; in both cases Value stays null until
            // an event sets it.
            if (target.BusConnection?.Bus != null)
            {
                Value = new BusValueAccessorSpec(target.BusConnection.Bus);
            }

            _busType = type;
        }

        #region Properties

        /// <summary>
        /// Disposes the data accessor, its target and event handler subscriptions.
        /// </summary>
        /// <param name="disposing">If disposing is true, dispose all managed resources as well.</param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing only when disposing explicitly keeps the system model from holding
            // this proxy through its handlers after disposal.
            if (!_isDisposed && disposing)
            {
                _systemModel.DeviceConnected -= OnBusRoleConnectionChanged;
                _systemModel.DeviceDisconnected -= OnBusRoleConnectionChanged;
                _systemModel.UpdateEnded -= SystemModelLoaded;

                base.Dispose(true);
            }
        }

        /// <summary>
        /// Gets the system model.
        /// </summary>
        /// <value>The system model.</value>
        public ISystemModel SystemModel => _systemModel;

        /// <summary>
        /// Gets the system device.
        /// </summary>
        /// <value>The system device.</value>
        public ISystemDevice SystemDevice => _systemDevice;

        /// <summary>
        /// Gets the address editor.
        /// </summary>
        /// <value>The address editor.</value>
        public AddressEditor AddressEditor => _addressEditor;

        /// <summary>
        /// Gets the wire model.
        /// </summary>
        /// <value>The wire model.</value>
        public WireModel WireModel => _wireModel;

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>The target.</value>
        public Torverex.Devices.Contracts.Internal.Configuration.IBusInterface Target => _target;
      
        public BusType BusType => _busType;

        public BusValueAccessorSpec Value
        {
            get => _value;
            set => _value = value;
        }
        #endregion Properties

        #region Events Handler

        private void SystemModelLoaded(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType> e)
        {
            // A fresh spec is built each time rather than mutating the old one, and null means
            // "not connected".
            Value = Target.BusConnection?.Bus != null ? new BusValueAccessorSpec(Target.BusConnection.Bus) : null;
            // The data accessor listens for this notification and refreshes the grid row.
            OnPropertyChanged("Value");
        }

        private void OnBusRoleConnectionChanged(object sender, BusRoleEventArgs e)
        {
            // Reference comparison: only events for this exact bus interface instance update the
            // value.
            if (Target == e.BusInterface)
            {
                Value = Target.BusConnection?.Bus != null ? new BusValueAccessorSpec(Target.BusConnection.Bus) : null;
                OnPropertyChanged("Value");
            }
            
        }

        #endregion
    }
    
}
