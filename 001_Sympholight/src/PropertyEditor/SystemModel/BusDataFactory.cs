/*
 * Builds property-grid entries for two kinds of bus, DMX and DALI line, by wrapping bus and device
 * attributes in data accessors that the grid edits. GetViableTypes limits the factory to IBus
 * values. SetMainSubject moves an AttributeChanged subscription from the previous subject's model
 * to the new one, and OnAttributeChanged asks for a refresh only when the changed attribute
 * belongs to that subject. GetProperties builds a new list on each call and passes the bus's
 * layout-layer lock state into the accessors it creates. The protocol-type accessor is given the
 * factory itself, so it can call RefreshProperties.
 */
namespace Sympholight.PropertyEditor.SystemModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using ActiproSoftware.Windows.Controls.PropertyGrid;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using Torverex.Base.Data;
    using Torverex.Devices;
    using Torverex.Devices.Interfaces.Dali.Topology;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Interfaces;
    using static Torverex.Devices.Interfaces.AttributeDescriptions;
    using Torverex.Devices.Interfaces.Dmx.Topology;
    using Torverex.Devices.Configuration.Descriptors;
    using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Wave3D.LayoutLayers;
    using Torverex.Sympholight.EDmx;
    using Sympholight.PropertyEditor.SystemModel.DataAccessors;

    /// <summary>
    /// Hauptklasse der Buseinstellungen
    /// </summary>
    /// <seealso cref="Sympholight.PropertyEditor.SpecificTypeDataFactory" />
    public class BusDataFactory : SpecificTypeDataFactory
    {
        /// <summary>
        /// Attribute accessors get this editor's UndoRedoManager, and the universe-length and
        /// protocol-type accessors get the editor itself.
        /// </summary>
        private readonly Editor.AddressEditor editor;

        private readonly Editor.AddressMapping.WireModel wireModel;

        private readonly ISystemModel systemModel;

        private readonly Editor.LayoutEditor layoutEditor;

        /// <summary>
        /// Only the protocol-type accessor uses this.
        /// </summary>
        private readonly ISettingsContainer settingsContainer;

        private readonly ILayoutLayerManager layoutLayerManager;
        
        private readonly ArtNetUniverseRepositorySympholight artNetUniverseRepositorySympholight;

        private readonly StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepositorySympholight;

        /// <summary>
        /// The bus whose model is currently subscribed; it is null when the last subject was not an
        /// IBus.
        /// </summary>
        private IBus mainSubject;

        public BusDataFactory(
            Editor.AddressEditor editor,
            Editor.AddressMapping.WireModel wireModel,
            ISystemModel systemModel,
            Editor.LayoutEditor layoutEditor,
            ISettingsContainer settingsContainer,
            ILayoutLayerManager layoutLayerManager,
            ArtNetUniverseRepositorySympholight artNetUniverseRepository,
            StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository)
        {
            this.editor = editor;
            this.wireModel = wireModel;
            this.systemModel = systemModel;
            this.layoutEditor = layoutEditor;
            this.settingsContainer = settingsContainer;
            this.layoutLayerManager = layoutLayerManager;
            // Only the two repositories are checked for null; the other dependencies are stored as
            // given.
            this.artNetUniverseRepositorySympholight = artNetUniverseRepository ?? throw new ArgumentNullException(nameof(artNetUniverseRepository));
            this.streamingAcnUniverseRepositorySympholight = streamingAcnUniverseRepository ?? throw new ArgumentNullException(nameof(streamingAcnUniverseRepository));
        }

        public override IEnumerable<Type> GetViableTypes()
        {
            return new[] { typeof(IBus) };
        }

        public override void SetMainSubject(object subject)
        {
            // Unsubscribing first stops a bus that is no longer shown from triggering refreshes,
            // and stops handlers from piling up when the subject changes repeatedly.
            if (this.mainSubject != null)
            {
                this.mainSubject.Model.AttributeChanged -= this.OnAttributeChanged;
            }

            // Because of the "as" cast, a non-bus subject leaves mainSubject null and no
            // subscription in place.
            this.mainSubject = subject as IBus;

            if (this.mainSubject != null)
            {
                this.mainSubject.Model.AttributeChanged += this.OnAttributeChanged;
            }
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.DataFactoryOptions options)
        {
            var bus = value as IBus;

            // The DMX branch is tested first and the DALI branch second; any other bus type, and
            // any non-bus value, falls through to null.
            if (bus != null && bus.Type == DmxBus.Type)
            {
                var properties = new List<IPropertyDataAccessor>();

                // The lock state is read once and shared by every entry built in this call.
                var locked = this.layoutLayerManager.IsLocked(bus.ID);

                // Name des Datenbusses 
                this.AddProperties(bus.NameAttributeDescriptor, (IAttributedElement)bus, "Main", properties, locked, "Name", null);

                // The channel-count attribute gets the universe-length accessor instead of a plain
                // value accessor.
                this.AddProperties(bus, "Main", properties, DmxBus.AttributeChannels, locked);

                // "Protokolltyp" is looked up as a property on the bus object itself through
                // TypeDescriptor, not as an attribute.
                this.AddProperties(bus, "Protokolltyp", "Main", properties, locked);

                var dmxMasterRole = bus.GetRole(DmxBus.MasterRole);
                if (dmxMasterRole != null)
                {
                    // An exception while enumerating the master devices is swallowed. Any master
                    // entries added before it remain in the list.
                    try
                    {
                        // Steuergerät finden
                        foreach (IBusInterface busInterface in dmxMasterRole.Devices)
                        {
                            // Each master device's name is listed with the display name "Master",
                            // so several masters show up under the same label.
                            this.AddProperties(busInterface.Device.NameAttributeDescriptor, busInterface.Device, "Master", properties, locked, "Master", null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                var slaveRole = bus.GetRole(DmxBus.SlaveRole);
                if (slaveRole != null)
                {
                    // The slave role exposes its devices through a property named "Property". If
                    // that property is missing, no slave entry is added.
                    var descriptor = TypeDescriptor.GetProperties(slaveRole).Find("Property", false);
                    if (descriptor != null)
                    {
                        // For DMX, the slave collection goes into the "Main" category. The DALI
                        // branch puts it under "Master" instead.
                        properties.Add(new DevicePropertyCollectionDataAccessor(slaveRole, descriptor, "Main", "Master", "Slaves"));
                    }
                }

                return properties;
            }

            if (bus != null && bus.Type == DaliLineBus.Type)
            {
                var properties = new List<IPropertyDataAccessor>();

                var locked = this.layoutLayerManager.IsLocked(bus.ID);

                // DALI lines use the "Dali-Linie" category and the display name "DaliBusName"
                // instead of the DMX "Main"/"Name" pair.
                this.AddProperties(bus.NameAttributeDescriptor, (IAttributedElement)bus, "Dali-Linie", properties, locked, "DaliBusName", null);

                this.AddProperties(DaliLineBus.AttributeLineInputType, (IAttributedElement)bus, "Dali-Linie", properties, locked, AttributeDescriptions.DaliLineInputType, null);

                var daliMasterRole = bus.GetRole(DaliLineBus.MasterRole);
                if (daliMasterRole != null)
                {
                    try
                    {
                        // Steuergerät finden
                        foreach (IBusInterface busInterface in daliMasterRole.Devices)
                        {
                            this.AddProperties(busInterface.Device.NameAttributeDescriptor, busInterface.Device, "Master", properties, locked, "Master", null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                var slaveRole = bus.GetRole(DaliLineBus.SlaveRole);
                if (slaveRole != null)
                {
                    var descriptor = TypeDescriptor.GetProperties(slaveRole).Find("Property", false);
                    if (descriptor != null)
                    {
                        properties.Add(new DevicePropertyCollectionDataAccessor(slaveRole, descriptor, "Master", "Master", "Slaves"));
                    }
                }

                return properties;
            }

            // Reached for null, for non-bus values, and for buses of any type other than DMX or
            // DALI line.
            return null;
        }

        private void OnAttributeChanged(object sender, AttributeEventArgs attributeEventArgs)
        {
            // The owner is compared by reference, so changes to other elements in the same model
            // do not cause a refresh.
            if (attributeEventArgs.Attribute.Owner == this.mainSubject)
            {
                this.OnRefreshNeeded();
            }
        }

        /// <summary>
        /// This lets the protocol-type accessor, which holds a reference to this factory, force the
        /// grid to rebuild.
        /// </summary>
        internal void RefreshProperties()
        {
            this.OnRefreshNeeded();
        }

        /// <summary>
        /// Wraps one attribute in a DevicePropertyDataAccessor. Nothing is added when the
        /// descriptor is null, when the element has no such attribute, or when the attribute has no
        /// "Value" property. attributedElement itself must not be null.
        /// </summary>
        private void AddProperties(IAttributeDescriptorBase attributeDescriptor, IAttributedElement attributedElement, string category, List<IPropertyDataAccessor> properties, bool locked, string displayName = null, TypeConverter typeConverter = null)
        {
            if (attributeDescriptor != null)
            {
                var attribute = attributedElement.GetAttribute(attributeDescriptor);

                if (attribute != null)
                {
                    var propertyDescriptor = TypeDescriptor.GetProperties(attribute).Find("Value", false);

                    if (displayName == null)
                    {
                        // A displayName given by the caller wins; for example, the DMX name entry
                        // passes "Name", so Description is not used.
                        displayName = attributeDescriptor.Description;
                    }

                    if (propertyDescriptor != null)
                    {
                        properties.Add(new DevicePropertyDataAccessor(attribute, propertyDescriptor, category, this.editor.UndoRedoManager, attributeDescriptor.Identifier, false, locked, typeConverter, displayName));
                    }
                }
            }
        }

        /// <summary>
        /// Overload for the bus channel-count attribute. The accessor receives the whole bus
        /// together with the wire model, system model and layout editor, rather than only the
        /// attribute.
        /// </summary>
        private void AddProperties(IBus bus, string category, List<IPropertyDataAccessor> properties, IAttributeDescriptorBase attributeDescriptor, bool locked)
        {
            var attribute = bus.GetAttribute(attributeDescriptor);
            if (attribute != null)
            {
                var propertyDescriptor = TypeDescriptor.GetProperties(attribute).Find("Value", false);
                if (propertyDescriptor != null)
                {
                    properties.Add(new DmxUniverseLengthDataAccessor(bus, propertyDescriptor, this.editor, category, this.wireModel, this.systemModel, this.layoutEditor, locked));
                }
            }
        }

        /// <summary>
        /// Overload that looks up attributeDescriptorIdentifier as a property name on the bus
        /// object through TypeDescriptor. Nothing is added if no property has that name.
        /// </summary>
        private void AddProperties(IBus bus, string attributeDescriptorIdentifier, string category, List<IPropertyDataAccessor> properties, bool locked)
        {
            var descriptor = TypeDescriptor.GetProperties(bus).Find(attributeDescriptorIdentifier, false);
            if (descriptor != null)
            {
                properties.Add(new DmxBusProtocolTypeDataAccessor(bus, descriptor, category, this.editor, this.layoutEditor, this.wireModel, this.systemModel, this.settingsContainer, locked, this.artNetUniverseRepositorySympholight, this.streamingAcnUniverseRepositorySympholight, this));
            }
        }
    }
}
