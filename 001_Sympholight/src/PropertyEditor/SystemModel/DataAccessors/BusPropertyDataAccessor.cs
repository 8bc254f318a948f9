/*
 * Connects the bus interface wrapped by a BusPropertyProxy to the bus the user picks in the
 * property grid. Every model change is recorded through the proxy's address editor undo manager
 * inside one transaction. The setter asks BusRoleHelper.FindBusRole which role to join, whether
 * wires must go and whether the start address must move. It then records disconnect, connect,
 * refresh, wire and address commands in a fixed order. The proxy's PropertyChanged event drives
 * refreshes of the shown value.
 */
namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using ActiproSoftware.Windows.Controls.PropertyGrid;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Interfaces.Dmx.Topology;

    using log4net;

    using Sympholight.Commands.Devices;
    using Sympholight.Commands.Wires;
    using Sympholight.Editor.AddressMapping;

    /// <summary>
    /// Data accessor that connects the bus interface of a <see cref="BusPropertyProxy"/> to a selected bus.
    /// </summary>
    internal sealed class BusPropertyDataAccessor : PropertyDescriptorDataAccessor
    {
        /// <summary>
        /// The bus proxy.
        /// </summary>
        private readonly BusPropertyProxy _proxy;

        /// <summary>
        /// The wire model
        /// </summary>
        private readonly WireModel _wireModel;

        /// <summary>
        /// The system model
        /// </summary>
        private readonly ISystemModel _systemModel;

        private readonly string _displayName;
        private readonly string _description;
        private readonly string _category;
        private readonly bool _isReadOnly;

        /// <summary>
        /// The _log.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger(Reflection.RealDeclaringType);

        /// <summary>
        /// Initializes a new instance of the <see cref="BusPropertyDataAccessor"/> class.
        /// </summary>
        /// <param name="proxy">The bus proxy.</param>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="category">The category of this value.</param>
        /// <param name="wireModel">The wire model.</param>
        /// <param name="systemModel">The system model.</param>
        /// <param name="isReadOnly">if set to <c>true</c> the value is read only.</param>
        public BusPropertyDataAccessor(BusPropertyProxy proxy, PropertyDescriptor descriptor, string category, WireModel wireModel, ISystemModel systemModel, bool isReadOnly = false)
            : base(proxy, descriptor)
        {
            _category = category;
            _proxy = proxy;
            _wireModel = wireModel;
            _systemModel = systemModel;
            // Name and description are copied once from the target's descriptor, so the grid keeps
            // showing these values even if the descriptor changes later.
            _displayName = _proxy.Target.Descriptor.Name;
            _description = _proxy.Target.Descriptor.Description;
            _isReadOnly = isReadOnly;
            // Subscribing here lets the grid row refresh whenever the proxy raises
            // PropertyChanged, for example after the system model connects or disconnects the
            // interface or ends an update.
            _proxy.PropertyChanged += OnProxyPropertyChanged;
        }

        #region Properties

        /// <summary>
        /// Actipro value, if this accessor should be expanded by default.
        /// </summary>
        public bool IsExpanded => false;

        public override string DisplayName => _displayName;

        public override string Description => _description;

        public override string Category => _category;

        public override bool IsReadOnly => _isReadOnly;

        /// <summary>
        /// Matches the setter, which reads the chosen bus from a BusValueAccessorSpec; any other
        /// value passes a null bus to FindBusRole.
        /// </summary>
        protected override Type ValueTypeInternal => typeof(BusValueAccessorSpec);

        /// <summary>
        /// Gets the ID of the device that owns the target bus interface.
        /// </summary>
        private Guid TargetDeviceId => ((IAttributedElement)_proxy.Target.Device).ID;

        /// <summary>
        /// Gets or sets the connected bus. Setting it reconnects the bus interface within one transaction.
        /// </summary>
        protected override object ValueInternal
        {
            get => base.ValueInternal;

            set
            {
                if (_proxy != null)
                {
                    bool removeWires = false;
                    bool changeStartAddress = false;
                    int startAddress = 0;
                    List<IBus> connectedBusses = null;
                    // FindBusRole fills the ref arguments: whether wires must be removed, whether
                    // the start address must change, and the new start address; a null role means
                    // the interface gets disconnected below.
                    IBusRole busRole = BusRoleHelper.FindBusRole(_proxy.Target, (value as BusValueAccessorSpec)?.Bus, ref removeWires, ref startAddress, ref changeStartAddress);

                    var addressEditor = _proxy.AddressEditor;
                    var undoRedoManager = addressEditor.UndoRedoManager;

                    try
                    {
                        // All commands recorded inside this using block are grouped into one
                        // transaction named for the bus connection.
                        using (undoRedoManager.CreateTransaction("Bus connection", "Bus connection"))
                        {
                            // When the role already holds as many devices as its cardinality
                            // allows, every interface in it is first disconnected with an empty
                            // bus ID to free the slot; e.g. with cardinality 1 and one device
                            // connected, that device is cleared before this interface joins.
                            if (busRole != null && busRole.Description.Cardinality == busRole.Devices.Count())
                            {
                                foreach (IBusInterface connectedInterface in busRole.Devices)
                                {
                                    undoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(connectedInterface, Guid.Empty, null));
                                }
                            }

                            if (removeWires)
                            {
                                // The busses wired to the device are collected here, before the
                                // connect and wire-removal commands are recorded, for the later
                                // cleanup of unused busses.
                                connectedBusses = addressEditor.GetAllBussesConnectedWithDeviceThroughWires(TargetDeviceId);
                            }

                            // Built before the connect commands so it captures the current base
                            // value as the old value next to the new one; it is recorded after
                            // them.
                            var refreshCommand = new BusDataAccessorRefreshCommand((BusPropertyProxy)Target, base.ValueInternal, value, this, addressEditor.SetFocus);

                            // A null role means disconnecting: the device's wires and any busses
                            // left unused are removed, then the interface is connected to the
                            // empty bus ID.
                            if (busRole == null)
                            {
                                connectedBusses = addressEditor.GetAllBussesConnectedWithDeviceThroughWires(TargetDeviceId);
                                undoRedoManager.RecordCommand(new RemoveWiresCommand(new List<Guid> { TargetDeviceId }, _proxy.WireModel, null));
                                undoRedoManager.RecordCommand(new RemoveUnusedBussesCommand(connectedBusses, _systemModel, addressEditor.SetFocus));
                                undoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(_proxy.Target, Guid.Empty, addressEditor.SetFocus));
                            }
                            else
                            {
                                // Connects the target to the bus that owns the found role,
                                // identified by that bus's element ID.
                                undoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(_proxy.Target, ((IAttributedElement)busRole.Bus).ID, addressEditor.SetFocus));
                            }

                            undoRedoManager.RecordCommand(refreshCommand);

                            if (removeWires)
                            {
                                // Removes the wire leading into the device, recomputes connected
                                // addresses, then drops busses from the earlier list that have
                                // become unused.
                                undoRedoManager.RecordCommand(new RemoveIncomingWire(new List<Guid> { TargetDeviceId }, addressEditor, _proxy.WireModel, addressEditor.SetFocus));
                                undoRedoManager.RecordCommand(new UpdateConnectedAddressesCommand(addressEditor, TargetDeviceId, addressEditor.SetFocus));
                                undoRedoManager.RecordCommand(new RemoveUnusedBussesCommand(connectedBusses, _systemModel, addressEditor.SetFocus));
                            }

                            if (changeStartAddress)
                            {
                                Guid deviceId = TargetDeviceId;
                                // Looks up the DMX start address attribute on the target so the
                                // address FindBusRole computed can be written; the cast requires
                                // an int accessor.
                                var startAddressAccessor = (IAttributeAccessor<int>)((IAttributedElement)_proxy.Target).FindAttribute(DmxSlaveBusInterface.AttributeStartAddress.Identifier);
                                undoRedoManager.RecordCommand(new ChangeAttributeCommand(startAddress, startAddressAccessor, addressEditor.SetFocus, true));
                                undoRedoManager.RecordCommand(new RemoveIncomingWire(new List<Guid> { deviceId }, addressEditor, _wireModel, addressEditor.SetFocus));
                                undoRedoManager.RecordCommand(new UpdateConnectedAddressesCommand(addressEditor, deviceId, addressEditor.SetFocus));
                                // Logged as a warning so the user learns the start address moved
                                // to fit the chosen bus.
                                _log.Warn("The start address of the device was adjusted to fit the selected bus.");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged and not rethrown, so the grid edit ends without an
                        // exception.
                        _log.Error("Error during bus connection change.", e);
                    }
                }
                else
                {
                    // Without a proxy the value goes straight to the base accessor with no
                    // commands recorded.
                    base.ValueInternal = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the value when the proxy changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnProxyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name raised by the proxy triggers a value refresh of this row.
            Refresh(PropertyRefreshBehavior.Value);
        }
    }
}
