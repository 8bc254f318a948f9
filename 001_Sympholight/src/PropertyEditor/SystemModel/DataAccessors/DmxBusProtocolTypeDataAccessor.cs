/*
 * Shows a DMX bus's protocol as a two-choice value, "ArtNet" or "sACN", derived from the bus's
 * Epix attribute. Choosing a protocol does not write the attribute itself. Instead, it records a
 * protocol change and a universe-length change, sized from settings, inside one undo transaction.
 * When the bus is wired, it also rewires and re-addresses the downstream devices and removes buses
 * left unused. Editing is blocked when a master-role device of the DMX master bus interface type
 * lacks the Epix attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Base.Data;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Log4NetLogger = log4net.LogManager;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Transaction;
using Sympholight.Commands.Wires;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Torverex.Sympholight.EDmx;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public class DmxBusProtocolTypeDataAccessor : PropertyDescriptorDataAccessor
    {
        private readonly AddressEditor _addressEditor;

        private readonly LayoutEditor _layoutEditor;
        
        private readonly WireModel _wireModel;

        private readonly ISystemModel _systemModel;

        private readonly IBus _bus;

        private readonly List<string> _types;

        private readonly ISettingsContainer _settingsContainer;

        private readonly bool _readOnly;

        private readonly ArtNetUniverseRepositorySympholight _artNetUniverseRepository;

        private readonly StreamingAcnUniverseRepositorySympholight _streamingAcnUniverseRepository;

        private readonly BusDataFactory _busDataFactory;

        #region Constructors.
        public DmxBusProtocolTypeDataAccessor(IBus target, PropertyDescriptor desc, String category, AddressEditor addressEditor, LayoutEditor layoutEditor, WireModel wireModel, ISystemModel systemModel, ISettingsContainer settingsContainer, bool readOnly, ArtNetUniverseRepositorySympholight artNetUniverseRepository, StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository, BusDataFactory busDataFactory) : base(target, desc)
        {
            // Index 0 is the ArtNet choice and index 1 is sACN, and both the getter and the setter
            // depend on this order.
            _types = new List<String> { "ArtNet", "sACN" };
            // Only the ArtNet repository is checked here; the other dependencies are stored as
            // given.
            if(artNetUniverseRepository == null)
            {
                throw new ArgumentNullException("artNetUniverseRepository");
            }
            _addressEditor = addressEditor;
            _layoutEditor = layoutEditor;
            _wireModel = wireModel;
            _systemModel = systemModel;
            _bus = target;
            _settingsContainer = settingsContainer;
            DisplayName = "Bus Protocol Type";
            Category = category;
            Description = "Determines the protocol topology for DMX addresses owned by this device";
            // Rows start hidden until a caller sets IsVisible.
            IsVisible = false;
            _readOnly = readOnly;
            _artNetUniverseRepository = artNetUniverseRepository;
            _streamingAcnUniverseRepository = streamingAcnUniverseRepository;
            _busDataFactory = busDataFactory;
        }
        #endregion

        #region Public Properties.
        public bool IsVisible { get; set; }

        // Used to set the initial expand/collapse state for rows in property gridview
        public bool IsExpanded { get { return false; } }

        /// <summary>
        /// DisplayName, Category and Description are fixed at construction, and only Category comes
        /// from the caller.
        /// </summary>
        public override string DisplayName { get; }

        public override string Category { get; }

        public override bool IsMergable => true;

        public override bool IsReadOnly
        {
            get
            {
                // This scans the bus's master-role devices, and a single master interface without
                // the Epix attribute makes the row read-only regardless of the constructor flag;
                // with no master role, the flag decides.
                var Role = _bus.GetRole(DmxBus.MasterRole);
                if (Role != null)
                {
                    foreach (var Device in Role.Devices)
                    {
                        if (Device.Type == DmxMasterBusInterface.Type)
                        {
                            if (Device.GetAttribute(DmxMasterBusInterface.AttributeEpix) == null)
                            {
                                return true;
                            }
                        } 
                    }
                }

                return _readOnly;
            }
        }

        public override string Description { get; }

        public override System.Collections.IEnumerable StandardValues => _types;

        public override Type ValueType => typeof(IEnumerable<string>);

        protected override object ValueInternal
        {
            get
            {
                // A false Epix attribute reads as ArtNet, and any other value reads as sACN.
                if (_bus.GetAttributeValue(DmxBus.AttributeIsEpix) == false)
                {
                    return _types[0];
                }
                return _types[1];
            }

            set
            {
                // Nothing is recorded when the address editor's model has no bus with this ID.
                var model = _addressEditor.Model.GetBus(_bus.ID);
                if (model == null)
                {
                    return;
                }

                try
                {
                    // The using block disposes the transaction even when a command throws, and the
                    // exception is then logged below rather than passed on to the grid.
                    using (var undoTransaction = _addressEditor.UndoRedoManager.CreateTransaction("Protocol Change", "Protocol Change"))
                    {
                        BusProtocolChangeCommand command;
                        ChangeUniverseLengthCommand chunkLengthCommand;
                        int maxCap;
                        // The value is cast to String, so a non-string value throws and is logged,
                        // and any text other than "ArtNet" selects sACN.
                        if ((String)value == _types[0])
                        {
                            command = new BusProtocolChangeCommand(_bus, false, _addressEditor, _addressEditor.SetFocus);
                            // The universe length comes from settings, with the DmxBus constant
                            // for the chosen protocol passed as the fallback.
                            _settingsContainer.TryGetValue(BusValues.ArtMaxCapacity, out maxCap, DmxBus.DmxMaxCapacity);
                            chunkLengthCommand = new ChangeUniverseLengthCommand(_bus.ID, maxCap, _addressEditor, _addressEditor.SetFocus);
                        }
                        else
                        {
                            command = new BusProtocolChangeCommand(_bus, true, _addressEditor, _addressEditor.SetFocus);
                            _settingsContainer.TryGetValue(BusValues.SacnMaxCapacity, out maxCap, DmxBus.EpixMaxCapacity);
                            chunkLengthCommand = new ChangeUniverseLengthCommand(_bus.ID, maxCap, _addressEditor, _addressEditor.SetFocus);
                        }
                        _addressEditor.UndoRedoManager.RecordCommand(command);
                        _addressEditor.UndoRedoManager.RecordCommand(chunkLengthCommand);
                        // When the bus has a wire, the devices after it are unwired,
                        // auto-addressed against the current layout, and the buses they leave
                        // unused are removed, in that order, all after the protocol and length
                        // commands.
                        var wire = _addressEditor.GetWireOnBus(_bus);
                        if (wire != null)
                        {
                            var nextDevices = _addressEditor.GetNextDeviceIDs(wire);
                            // The bus list is collected before the remove, auto-address and
                            // cleanup commands are built, so the cleanup receives the buses in use
                            // at this point.
                            var busList = _addressEditor.GetBusList(nextDevices);
                            var removeCommand = new RemoveWiresCommand(nextDevices, _wireModel, _addressEditor.SetFocus);
                            var autoCommand = new AutoAddressDevicesCommand(nextDevices, _addressEditor, _systemModel, _layoutEditor.CurrentLayout, _addressEditor.SetFocus);
                            var remUCommand = new RemoveUnusedBussesCommand(busList, _systemModel, _addressEditor.SetFocus);

                            _addressEditor.UndoRedoManager.RecordCommand(removeCommand);
                            _addressEditor.UndoRedoManager.RecordCommand(autoCommand);
                            _addressEditor.UndoRedoManager.RecordCommand(remUCommand);
                        }
                        _addressEditor.UndoRedoManager.RecordCommand(command);
                        _addressEditor.UndoRedoManager.RecordCommand(chunkLengthCommand);
                    }
                }
                catch(Exception ex)
                {
                    // Failures are logged and not rethrown to the property grid.
                    Log4NetLogger.GetLogger(typeof(DmxBusProtocolTypeDataAccessor)).Error("Error Trying to change protocol type", ex);
                }                    
            }
        }
        #endregion
    }
}
