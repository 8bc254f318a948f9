namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using ActiproSoftware.Windows.Controls.PropertyGrid;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

    using log4net;

    using Sympholight.Commands.Devices;
    using Sympholight.Editor;

    /// <summary>
    /// Data accessor that lets the user pick the bus role a bus interface is connected to.
    /// </summary>
    internal sealed class BusInterfaceDataAccessor : PropertyDescriptorDataAccessor
    {
        /// <summary>
        /// The address editor
        /// </summary>
        private readonly AddressEditor _addressEditor;

        /// <summary>
        /// The converter between bus roles and their display values.
        /// </summary>
        private readonly TypeConverter _converter;

        /// <summary>
        /// The target bus interface.
        /// </summary>
        private readonly IBusInterface _busInterface;

        /// <summary>
        /// Visibility is local to this accessor and not tied to the bus interface.
        /// </summary>
        private bool _isVisible;
        private readonly string _category;
        private readonly bool _isMergable;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusInterfaceDataAccessor"/> class.
        /// </summary>
        /// <param name="busInterface">The bus interface.</param>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="category">The category of this value.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="addressEditor">The address editor.</param>
        public BusInterfaceDataAccessor(IBusInterface busInterface, PropertyDescriptor descriptor, string category, TypeConverter converter, AddressEditor addressEditor)
            : base(busInterface, descriptor)
        {
            _busInterface = busInterface;
            _category = category;
            _converter = converter;
            _addressEditor = addressEditor;
            IsVisible = true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;

            set => _isVisible = value;
        }

        /// <summary>
        /// Actipro value, if this accessor should be expanded by default.
        /// </summary>
        public bool IsExpanded => false;

        public override string Description => _busInterface.Descriptor.Description;

        public override string DisplayName => _busInterface.Descriptor.Name;

        public override string Category => _category;

        public override bool IsMergable => _isMergable;

        /// <summary>
        /// Restricts the editor to the converter's list, so only known bus roles or their display
        /// strings reach the setter.
        /// </summary>
        public override bool IsLimitedToStandardValues => true;

        public override IEnumerable StandardValues => _converter.GetStandardValues(this);

        protected override Type ValueTypeInternal => typeof(IEnumerable<string>);

        /// <summary>
        /// Gets or sets the bus role. Setting it reconnects the bus interface within one transaction.
        /// </summary>
        protected override object ValueInternal
        {
            // The grid shows and edits strings; the converter maps between bus roles and their
            // display text.
            get => _converter != null ? _converter.ConvertTo(null, null, base.ValueInternal, typeof(string)) : base.ValueInternal;

            set
            {
                if (_converter != null)
                {
                    // The converter may return null, which means disconnect: the interface is
                    // connected to Guid.Empty below.
                    var busRole = (IBusRole)_converter.ConvertFrom(this, CultureInfo.InvariantCulture, value);
                    try
                    {
                        using (_addressEditor.UndoRedoManager.CreateTransaction("Bus connection", "Bus connection"))
                        {
                            // A role that is already full has all its members disconnected inside
                            // the same transaction before this interface joins.
                            if (busRole != null && busRole.Description.Cardinality == busRole.Devices.Count())
                            {
                                foreach (IBusInterface connectedInterface in busRole.Devices)
                                {
                                    _addressEditor.UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(connectedInterface, Guid.Empty, null));
                                }
                            }

                            _addressEditor.UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(_busInterface, busRole != null ? ((IAttributedElement)busRole.Bus).ID : Guid.Empty, _addressEditor.SetFocus));
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged only; the transaction scope ends without the failed
                        // commands, and the refresh below still runs.
                        LogManager.GetLogger(Reflection.RealDeclaringType).Error("Error during bus connection change.", e);
                    }
                }
                else
                {
                    base.ValueInternal = value;
                }

                // Refreshing after both branches ensures the grid shows the actual state even when
                // the change failed.
                Refresh(PropertyRefreshBehavior.Value);
            }
        }

        #endregion
    }
}
