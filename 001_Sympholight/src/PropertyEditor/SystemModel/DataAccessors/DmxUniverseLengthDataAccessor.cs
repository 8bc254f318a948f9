/*
 * Edits a DMX bus's universe length as a numeric property-grid row read from the bus's channels
 * attribute. A changed value is applied as one committed undo transaction. The transaction holds
 * the length change itself. When the bus has a starting wire, it also holds removal of the chain's
 * wires, auto-addressing of its devices against the current layout, and removal of buses left
 * unused.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Log4NetLogger = log4net.LogManager;
using Sympholight.Commands.Devices;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Commands.Transaction;
using Sympholight.Commands.Wires;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public class DmxUniverseLengthDataAccessor : PropertyDescriptorDataAccessor
    {
        private readonly AddressEditor _addressEditor;

        private readonly WireModel _wireModel;

        private readonly ISystemModel _systemModel;

        private readonly LayoutEditor _layoutEditor;

        private readonly IBus _bus;

        private bool _isVisible;

        private String _category;

        private string _description;

        private readonly bool _readOnly;

        #region Constructors.
        public DmxUniverseLengthDataAccessor(IBus target, PropertyDescriptor desc, AddressEditor addressEditor, String category, WireModel wireModel, ISystemModel systemModel, LayoutEditor layoutEditor, bool readOnly) : base(target, desc)
        {
            _readOnly = readOnly;
            _bus = target;
            _addressEditor = addressEditor;
            _category = category;
            _wireModel = wireModel;
            _systemModel = systemModel;
            _layoutEditor = layoutEditor;
            _description = "Maximum number of contiguous addresses in this system allowed per Dmx Bus";
            // Rows start hidden until a caller sets IsVisible.
            IsVisible = false;
        }
        #endregion

        #region Public Properties.
        public override string DisplayName { get { return "Universe Length (Channels)"; } }

        public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }

        // Used to set the initial expand/collapse state for rows in property gridview
        public bool IsExpanded { get { return false; } }

        public override string Category { get { return _category; } }

        public override bool IsMergable => true;

        public override string Description { get { return _description; } }

        /// <summary>
        /// The read-only state is fixed by the constructor flag, and unlike the protocol row it
        /// does not inspect the bus's devices.
        /// </summary>
        public override bool IsReadOnly => _readOnly;

        protected override String ValueNameInternal { get { return "Channels"; } }

        protected override object ValueInternal
        {
            get
            {
                return _bus.GetAttributeValue(DmxBus.AttributeChannels);
            }

            set
            {
                // Equals compares the boxed values, so re-entering the current length, for example
                // 512 over 512, records nothing.
                if (!Equals(value, ValueInternal))
                {
                    try
                    {
                        // Commands are collected in the transaction, and Commit is reached only
                        // when every earlier step succeeds; an exception skips it and is only
                        // logged.
                        var transaction = _addressEditor.UndoRedoManager.CreateTransaction("Bus Universe Length Change", "Bus Universe Length Change");
                        // The unboxing cast requires an int, so a value of another numeric type
                        // throws InvalidCastException, which the catch below logs.
                        transaction.Add(new ChangeUniverseLengthCommand(_bus.ID, (int)value, _addressEditor, _addressEditor.SetFocus));
                        var wire = _addressEditor.GetStartingWireOnBus(_bus);
                        if (wire != null)
                        {
                            // Devices come from the starting wire's chain, and the bus list is
                            // gathered before the wire removal and re-addressing commands are
                            // added, so the cleanup receives the buses in use now.
                            var nextDevices = _addressEditor.GetChainsDeviceIDs(wire.Chain);
                            var busList = _addressEditor.GetBusList(nextDevices);
                            transaction.Add(new RemoveWiresCommand(nextDevices, _wireModel, _addressEditor.SetFocus));
                            transaction.Add(new AutoAddressDevicesCommand(nextDevices, _addressEditor, _systemModel, _layoutEditor.CurrentLayout, _addressEditor.SetFocus, true));
                            transaction.Add(new RemoveUnusedBussesCommand(busList, _systemModel, _addressEditor.SetFocus));
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log4NetLogger.GetLogger(typeof(DmxUniverseLengthDataAccessor)).Error("Error While Trying to change bus size", ex);
                    }
                }
            }
        }
        #endregion
    }
}
