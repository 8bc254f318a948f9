/*
 * Turns RDM topology elements into property-grid selection objects: each root or sub-device
 * element becomes one RdmDeviceSelectionObject, filled with descriptors and properties built from
 * the element's child elements and attributes. CreateFromTopologyElement routes each child element
 * by its identifier to a Register helper. Most helpers build a descriptor and a matching property,
 * and several first register a parent group entry and then child entries that point at it.
 * CreateDescriptor and CreateProperty both switch on the attribute's value type, so each
 * descriptor is paired with a property of the matching shape. A device identifier built from the
 * manufacturer, model and software version is computed before the loop and appended to some
 * descriptor names; a failure inside one child is swallowed so the others still register, while a
 * failure computing the identifier yields no object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Sympholight.PropertyEditor.RdmModel.Converter;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel
{
    /// <summary>
    /// Rdm Device selection object factory
    /// </summary>
    public class RdmDeviceSelectionObjectFactory
    {
        /// <summary>
        /// Creates a list of RdmDeviceSelectionObject from the root elements of a collection of RDM topology elements.
        /// </summary>
        /// <param name="topologyElements">A list of RdmTopologyElements.</param>
        /// <returns>
        /// An IEnumerable of RdmDeviceSelectionObjects.
        /// </returns>
        public static IEnumerable<RdmDeviceSelectionObject> CreateFromTopologyElements(
            IEnumerable<RdmTopologyElement> topologyElements)
        {
            // A null input yields null rather than an empty sequence, so callers must check for
            // null both here and in the no-result case below.
            if (topologyElements == null)
            {
                return null;
            }

            var deviceSelectionObjects = new List<RdmDeviceSelectionObject>();
            // Each element is converted on its own. Elements that are not devices, that fail, or
            // that produce no properties come back as null and are dropped, so the output can be
            // shorter than the input.
            foreach (var topologyElement in topologyElements)
            {
                var deviceSelectionObject = CreateFromTopologyElement(topologyElement);
                if (deviceSelectionObject != null)
                {
                    deviceSelectionObjects.Add(deviceSelectionObject);
                }
            }

            // When no element produced a selection object, the result is also null and not an
            // empty list, so to the caller it looks the same as a null input.
            if (deviceSelectionObjects.Count <= 0)
            {
                return null;
            }

            return deviceSelectionObjects;
        }

        /// <summary>
        /// Creates a new RdmDeviceSelection object and adds properties created from the runtime model.
        /// </summary>
        /// <param name="topologyElement">an RDM topology element</param>
        /// <returns>a fully populated RdmDeviceSelectionObject</returns>
        public static RdmDeviceSelectionObject CreateFromTopologyElement(RdmTopologyElement topologyElement)
        {
            if (topologyElement == null)
            {
                return null;
            }

            // Only root devices and sub-devices become selection objects; any other kind of
            // topology element is skipped with null.
            if (!(topologyElement.Id.IsRootDevice() || topologyElement.Id.IsSubDevice()))
            {
                return null;
            }

            try
            {
                // The identifier is computed before the loop because several branches append it to
                // descriptor names. GetDeviceIdentifier throws when the /device element lacks its
                // model ID, software version or manufacturer ID, or when GetElement returned null
                // and a member is read on it. That exception reaches the outer catch, and the
                // whole element then yields null.
                var deviceIdentifier = GetDeviceIdentifier(topologyElement.GetElement("/device"));

                var deviceSelectionObject = new RdmDeviceSelectionObject();

                // create model object for all attributes
                foreach (var entry in topologyElement.ReadOnlyElementsDictionary)
                {
                    // Each entry has its own try, so an exception from one helper (a missing
                    // attribute, an unsupported value type, a pan/tilt attribute of the wrong
                    // type) only skips that entry. Properties that the helper registered before it
                    // threw stay registered.
                    try
                    {
                        var identifier = entry.Key;
                        var model = entry.Value;

                        // Exact identifiers are matched first, and the switch on them is
                        // case-sensitive. Everything else falls to the default branch, which tests
                        // prefixes in order while ignoring case, and finally treats the element as
                        // a holder of one plain attribute.
                        switch (identifier)
                        {
                            case "/device":
                                // The /device element holds the fixed device-information fields,
                                // which GenerateDevice registers instead of the generic attribute
                                // path.
                                GenerateDevice(deviceSelectionObject, model);
                                continue;

                            case "/supportedParameters":
                                // This element is skipped here and handled once after the loop, so
                                // the supported-parameter group is registered after every other
                                // entry, wherever it sits in the dictionary.
                                continue;

                            case "/identifyDevice":
                                {
                                    // The converter maps personality numbers to labels taken from
                                    // sibling /dmxPersonalityDescription elements. If it cannot be
                                    // built, nothing at all is registered for this element.
                                    var converter = CreatePersonalityDescriptionConverter(model);
                                    if (converter != null)
                                    {
                                        // Passing deviceIdentifier makes CreateDescriptor append
                                        // an underscore and the identifier to the descriptor name.
                                        // With the identifier traced in GetDeviceIdentifier, the
                                        // name becomes /identifyDeviceParameter_4295098371.
                                        RegisterAttribute(
                                            deviceSelectionObject,
                                            model,
                                            "/identifyDeviceParameter",
                                            converter,
                                            deviceIdentifier);
                                    }

                                    continue;
                                }

                            case "/support":
                                {
                                    // The converter maps language codes from the sibling
                                    // /languageCapabilities element to English culture names.
                                    // Without it, the attribute is not registered.
                                    var converter = CreateLanguageConverter(model);
                                    if (converter != null)
                                    {
                                        RegisterAttribute(
                                            deviceSelectionObject,
                                            model,
                                            "/supportedLanguages",
                                            converter,
                                            deviceIdentifier);
                                    }

                                    continue;
                                }

                            case "/proxiedDevices":
                                // Each /proxiedDevices element becomes a group with one child for
                                // each product-category-detail attribute.
                                RegisterProductDetails(deviceSelectionObject, model);
                                continue;

                            case "/pt":
                                // The pan/tilt element becomes a group with one numbered child for
                                // each status attribute.
                                RegisterPanTiltStatus(deviceSelectionObject, model);
                                continue;

                            default:
                                // A slot description is paired with a sibling range table by
                                // RegisterRange, which also gets the device identifier for the
                                // descriptor name.
                                if (identifier.StartsWith("/slotDescription", StringComparison.OrdinalIgnoreCase))
                                {
                                    RegisterRange(deviceSelectionObject, model, deviceIdentifier);
                                    continue;
                                }

                                // Status message elements share one group, which is found or
                                // created on the first call.
                                if (identifier.StartsWith("/statusMessage", StringComparison.OrdinalIgnoreCase))
                                {
                                    RegisterStatusMessage(deviceSelectionObject, model);
                                    continue;
                                }

                                // External source elements share one group in the same way as
                                // status messages.
                                if (identifier.StartsWith("/statusExternalSource", StringComparison.OrdinalIgnoreCase))
                                {
                                    RegisterExternalSource(deviceSelectionObject, model);
                                    continue;
                                }

                                // Serial-number slot elements share one group; RegisterSlot adds
                                // one child for each slot.
                                if (identifier.StartsWith("/finalProductUnderTestSerialNumberSlot", StringComparison.OrdinalIgnoreCase))
                                {
                                    RegisterSlot(deviceSelectionObject, model);
                                    continue;
                                }

                                // Sensor capture elements register a reading, its definition
                                // fields and the recording entries its capture mask allows.
                                if (identifier.StartsWith("/captureSensor", StringComparison.OrdinalIgnoreCase))
                                {
                                    RegisterSensorValue(deviceSelectionObject, model);
                                    continue;
                                }

                                // Any other element is registered as a single attribute whose name
                                // equals the element identifier. GetConverter returns null for
                                // identifiers it does not know, which leaves the value without a
                                // display converter.
                                var converterDescriptionConverter = GetConverter(identifier);
                                RegisterAttribute(deviceSelectionObject, model, null, converterDescriptionConverter);

                                continue;
                        }
                    }
                    catch (Exception e)
                    {
                        // ignore
                    }
                }

                // This is read after the loop so the supported-parameter list comes last. A device
                // without this element simply has no such group.
                var supportedParameters = topologyElement.GetElement("/supportedParameters");
                if (supportedParameters != null)
                {
                    RegisterSupportedParameters(deviceSelectionObject, supportedParameters);
                }

                // An object with no registered properties is discarded, so a device whose entries
                // all failed or were skipped yields null.
                return deviceSelectionObject.HasProperties ? deviceSelectionObject : null;
            }
            catch (Exception e)
            {
            }

            // This is reached only when the outer catch fired, for example when
            // GetDeviceIdentifier threw.
            return null;
        }

        /// <summary>
        /// Registers one sensor reading plus its definition fields. The byte /sensorValue attribute
        /// serves as a sensor number that selects the matching definition among the element's
        /// siblings: a value of 3 looks up /sensorDefinition3 and names the property /sensorValue3.
        /// If either the attribute or the definition is missing, nothing is registered.
        /// </summary>
        private static void RegisterSensorValue(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model)
        {
            var attribute = model.GetAttribute("/sensorValue") as RdmAttribute<byte>;
            if (attribute == null)
            {
                return;
            }

            // The definition is looked up on the parent element, so the reading and its definition
            // must be siblings under the same device element.
            var sensorDefinitionElement = model.Parent.GetElement($"/sensorDefinition{attribute.Value}");
            if (sensorDefinitionElement == null)
            {
                return;
            }

            // The property combines the reading element with its definition. Its Unit and Prefix
            // feed the converter used by every numeric child registered below.
            var sensorValueProperty = new RdmSensorValueProperty(model, sensorDefinitionElement);
            var name = $"/sensorValue{attribute.Value}";

            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<RdmSensorValueProperty>(
                    name,
                    RdmAccessibilityClass.GetSet,
                    "",
                    name,
                    "DMX Setting Mode"),
                sensorValueProperty);

            // One converter instance is shared by the normal limits and the recording entries, so
            // all of them display in the same unit and prefix.
            var converter = new SensorValueToStringConverter(sensorValueProperty.Unit, sensorValueProperty.Prefix);

            // The definition fields are registered as children of the value property, so they
            // appear grouped under it.
            RegisterSensorDefinition(sensorValueProperty, model, sensorDefinitionElement, deviceSelectionObject, converter);
        }

        /// <summary>
        /// Adds the definition's label and type, its non-zero normal limits and the recording
        /// entries as children of parentProperty. A definition lacking either /label or /sensorType
        /// adds nothing. Because that return comes before RegisterSensorRecording, the recording
        /// entries are skipped too.
        /// </summary>
        private static void RegisterSensorDefinition(
            RdmSensorValueProperty parentProperty,
            RdmElement attributeHoldingElement,
            RdmElement sensorDefinitionElement,
            RdmDeviceSelectionObject deviceSelectionObject,
            SensorValueToStringConverter converter)
        {
            var labelAttr = sensorDefinitionElement.GetAttribute("/label") as RdmAttribute<string>;
            if (labelAttr == null)
            {
                return;
            }

            var typeAttr = sensorDefinitionElement.GetAttribute("/sensorType") as RdmAttribute<RdmSensorType>;
            if (typeAttr == null)
            {
                return;
            }

            // Label and type are read-only and are attribute-backed through CreateProperty, linked
            // to the value property as their parent.
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<string>(
                    "/sensorLabel",
                    RdmAccessibilityClass.Get,
                    "Sensor Name"),
                CreateProperty(labelAttr, parentProperty));

            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<RdmSensorType>(
                    "/sensorType",
                    RdmAccessibilityClass.Get,
                    "Sensor Type"),
                CreateProperty(typeAttr, parentProperty));

            // A limit of 0 counts as unset and is not shown, so a sensor whose real normal minimum
            // is 0 gets no NORMAL MIN entry. The limit attributes are taken from the value
            // property, not read again from the definition.
            if (parentProperty.NormalMinimumValue != 0)
            {
                deviceSelectionObject.RegisterProperty(
                    new RdmGenericPropertyDescriptor<short>(
                        "NORMAL MIN",
                        RdmAccessibilityClass.Get,
                        "Normal minimum value of the sensor",
                        converter: converter),
                    CreateProperty(parentProperty.SensorNormalMinAttribute, parentProperty));
            }

            if (parentProperty.NormalMaximumValue != 0)
            {
                deviceSelectionObject.RegisterProperty(
                    new RdmGenericPropertyDescriptor<short>(
                        "NORMAL MAX",
                        RdmAccessibilityClass.Get,
                        "Normal maximum value of the sensor",
                        converter: converter),
                    CreateProperty(parentProperty.SensorNormalMaxAttribute, parentProperty));
            }

            // Recording entries are added last, after the limits, so they appear after them under
            // the same parent.
            RegisterSensorRecording(parentProperty, attributeHoldingElement, sensorDefinitionElement, deviceSelectionObject, converter);
        }

        /// <summary>
        /// Reads the definition's /captureSensorValue byte as a bit mask: bit 0x01 enables the
        /// RECORDED entry, and bit 0x02 enables the RESET MIN and RESET MAX entries. A value of 3
        /// enables all three, 2 only the two reset entries, and 0 none. The short attributes come
        /// from the element holding the reading, not from the definition, and an absent attribute
        /// just skips its entry.
        /// </summary>
        private static void RegisterSensorRecording(
            RdmSensorValueProperty parentProperty,
            RdmElement attributeHoldingElement,
            RdmElement sensorDefinitionElement,
            RdmDeviceSelectionObject deviceSelectionObject,
            SensorValueToStringConverter converter)
        {
            var attribute = sensorDefinitionElement.GetAttribute("/captureSensorValue") as RdmAttribute<byte>;
            if (attribute == null)
            {
                return;
            }

            if ((attribute.Value & 0x01) != 0)
            {
                var recorded = attributeHoldingElement.GetAttribute("/sensorValueRecorded") as RdmAttribute<short>;
                if (recorded != null)
                {
                    deviceSelectionObject.RegisterProperty(
                        new RdmGenericPropertyDescriptor<short>(
                            "RECORDED",
                            RdmAccessibilityClass.GetSet,
                            "Records the current sensor value.",
                            converter: converter),
                        CreateProperty(recorded, parentProperty));
                }
            }

            if ((attribute.Value & 0x02) != 0)
            {
                var min = attributeHoldingElement.GetAttribute("/sensorRecordedValue") as RdmAttribute<short>;
                if (min != null)
                {
                    deviceSelectionObject.RegisterProperty(
                        new RdmGenericPropertyDescriptor<short>(
                            "RESET MIN",
                            RdmAccessibilityClass.GetSet,
                            "Sets the recorded lowest sensor value to the lowest measured sensor value.",
                            converter: converter),
                        CreateProperty(min, parentProperty));
                }

                var max = attributeHoldingElement.GetAttribute("/sensorRecordedValue") as RdmAttribute<short>;
                if (max != null)
                {
                    deviceSelectionObject.RegisterProperty(
                        new RdmGenericPropertyDescriptor<short>(
                            "RESET MAX",
                            RdmAccessibilityClass.GetSet,
                            "Sets the recorded highest sensor value to the highest measured sensor value.",
                            converter: converter),
                        CreateProperty(max, parentProperty));
                }
            }
        }

        /// <summary>
        /// Groups slot entries under one shared parent. The parent descriptor is looked up by name
        /// first, so every slot element of a device adds its child to the same group instead of
        /// making a new one. Only the first call creates and registers the descriptor and its
        /// placeholder property.
        /// </summary>
        private static void RegisterSlot(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model)
        {
            var parentProperty =
                deviceSelectionObject.FindDescriptor("/finalProductUnderTestSerialNumberSlot") as
                    RdmGenericPropertyDescriptor<string> ??
                new RdmGenericPropertyDescriptor<string>(
                    "/finalProductUnderTestSerialNumberSlot",
                    RdmAccessibilityClass.GetSet,
                    "Set Final Product Serial Number",
                    "This slot value is the serial number of the final product the device is installed in. This property can be used for calibration logging purposes.",
                    "DMX Setting Mode");

            // The placeholder property holds no value and no model; it exists only as the parent
            // that the slot children point to. It is registered before the slot attributes are
            // checked, so an element with missing attributes still leaves the empty group behind.
            var property = deviceSelectionObject.GetProperty(parentProperty) as RdmGenericProperty<string>;
            if (property == null)
            {
                property = new RdmGenericProperty<string>(null, (object)null);
                deviceSelectionObject.RegisterProperty(parentProperty, property);
            }

            var slotIdElement = model.GetAttribute("/finalProductUnderTestSerialNumberSlotId") as RdmAttribute<ushort>;
            var slotTypeElement = model.GetAttribute("/finalProductUnderTestSerialNumberSlotType") as RdmAttribute<RdmSlotType>;
            var slotLabelElement = model.GetAttribute("/finalProductUnderTestSerialNumberSlotLabelId") as RdmAttribute<RdmSlotLabelId>;
            // All three slot attributes must be present and of the expected types; if any one is
            // missing, this element adds no child.
            if (slotIdElement == null || slotTypeElement == null || slotLabelElement == null)
            {
                return;
            }

            // Each slot becomes a text entry named after its ID, so ID 2 gives Slot 2. Its value
            // is a formatted text describing the slot type and label ID, not an attribute-backed
            // property.
            var name = $"Slot {slotIdElement.Value}";
            var description = $"Type {slotTypeElement.Value} and LabelId {slotLabelElement.Value}";
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<string>(name, RdmAccessibilityClass.GetSet, ""),
                new RdmGenericProperty<string>(description, property, null));
        }

        /// <summary>
        /// Uses the same find-or-create group pattern as RegisterSlot, here for external source
        /// names. The group is read-only and is registered before the source attributes are
        /// checked.
        /// </summary>
        private static void RegisterExternalSource(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model)
        {
            var parentProperty =
                deviceSelectionObject.FindDescriptor("/statusExternalSource") as RdmGenericPropertyDescriptor<string> ??
                new RdmGenericPropertyDescriptor<string>(
                    "/statusExternalSource",
                    RdmAccessibilityClass.Get,
                    "External Source Name",
                    "Text status message for the external source parameter.",
                    "DMX Setting Mode");

            var property = deviceSelectionObject.GetProperty(parentProperty) as RdmGenericProperty<string>;
            if (property == null)
            {
                property = new RdmGenericProperty<string>(null, (object)null);
                deviceSelectionObject.RegisterProperty(parentProperty, property);
            }

            var slotIdElement = model.GetAttribute("/statusExternalSourceId") as RdmAttribute<ushort>;
            var textElement = model.GetAttribute("/label") as RdmAttribute<string>;
            if (slotIdElement == null || textElement == null)
            {
                return;
            }

            // Each child is named from the ushort source ID, so ID 1 gives ExtSrc 1. The child
            // wraps the /label attribute itself rather than a formatted text.
            var name = $"ExtSrc {slotIdElement.Value}";
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<string>(
                    name,
                    RdmAccessibilityClass.Get,
                    "",
                    null,
                    null,
                    null,
                    null),
                new RdmAttributeProperty<string>(textElement, property));
        }

        /// <summary>
        /// Uses the same find-or-create group pattern, under the /statusStatusMessage group. The
        /// group entry is registered before the element's attributes are checked, so it remains
        /// even when the element contributes no child.
        /// </summary>
        private static void RegisterStatusMessage(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model)
        {
            var parentProperty =
                deviceSelectionObject.FindDescriptor("/statusStatusMessage") as RdmGenericPropertyDescriptor<string> ??
                new RdmGenericPropertyDescriptor<string>(
                    "/statusStatusMessage",
                    RdmAccessibilityClass.Get,
                    "Status Message",
                    "This Status reports a text message generated by the device.",
                    "DMX Setting Mode");

            var property = deviceSelectionObject.GetProperty(parentProperty) as RdmGenericProperty<string>;
            if (property == null)
            {
                property = new RdmGenericProperty<string>(null, (object)null);
                deviceSelectionObject.RegisterProperty(parentProperty, property);
            }

            // The element needs both the ushort ID attribute that the child name is built from and
            // the byte /statusMessage attribute that the child wraps; otherwise only the group
            // entry remains.
            var slotIdElement = model.GetAttribute("/finalProductUnderTestSerialNumberSlotId") as RdmAttribute<ushort>;
            var statusType = model.GetAttribute("/statusMessage") as RdmAttribute<byte>;
            if (slotIdElement == null || statusType == null)
            {
                return;
            }

            var name = $"ExtSrc {slotIdElement.Value}";
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<byte>(
                    name,
                    RdmAccessibilityClass.Get,
                    "",
                    null,
                    null,
                    0,
                    null,
                    null),
                new RdmAttributeProperty<byte>(statusType, property));
        }

        /// <summary>
        /// Registers the element as a settable group, then one read-only child for each
        /// /panTiltStatus attribute, numbered from 1 in the order GetAttributesByPrefix returns
        /// them: three attributes give Status 1, Status 2 and Status 3. The group is registered
        /// before the loop, so if an attribute is not an RdmUniqueId, the ArgumentException leaves
        /// the group and the earlier children in place. The caller's per-entry catch then absorbs
        /// the exception.
        /// </summary>
        private static void RegisterPanTiltStatus(RdmDeviceSelectionObject deviceSelectionObject, RdmElement model)
        {
            var property = new RdmGenericProperty<string>(null, model);
            var descriptor = new RdmGenericPropertyDescriptor<string>(
                model.Identifier,
                RdmAccessibilityClass.GetSet,
                "Set parameters of a step motor",
                "Set all stepper motor related parameters of a lamp or whole device to specific values.",
                "DMX Setting Mode");
            deviceSelectionObject.RegisterProperty(descriptor, property);

            var attributes = model.GetAttributesByPrefix("/panTiltStatus");
            int i = 1;
            foreach (var attribute in attributes)
            {
                var castedAttribute = attribute as RdmAttribute<RdmUniqueId>;
                if (castedAttribute == null)
                {
                    throw new ArgumentException("", nameof(model));
                }

                var name = $"Status {i}";
                // Each child holds the unique ID value itself, with the group property as its
                // parent.
                deviceSelectionObject.RegisterProperty(
                    new RdmGenericPropertyDescriptor<RdmUniqueId>(name, RdmAccessibilityClass.Get, ""),
                    new RdmGenericProperty<RdmUniqueId>(castedAttribute.Value, property, null));
                i++;
            }
        }

        /// <summary>
        /// Builds a range entry for a slot-description element from a sibling table element and the
        /// element's own /tableOfRangeItem attributes. A single item becomes one top-level
        /// property. Several items become a text group with one child for each item, and every
        /// child uses the range descriptor's converter.
        /// </summary>
        private static void RegisterRange(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model,
            ulong deviceIdentifier)
        {
            // The table name comes from the identifier's last segment, slash included:
            // /slotDescription/Dimmer gives /Dimmer and the table /tableOf/Dimmer. An identifier
            // with no slash, or with only the leading one, gives an index below 1 and is skipped.
            var splittedIdentifier = model.Identifier.LastIndexOf('/');
            if (splittedIdentifier < 1)
            {
                return;
            }

            var last = model.Identifier.Substring(splittedIdentifier).Trim();

            var range = model.Parent.GetElement($"/tableOf{last}");
            if (range == null)
            {
                return;
            }

            // The items are read from the slot-description element itself, not from the table. If
            // there are no items, there is nothing to show.
            var attributes = model.GetAttributesByPrefix("/tableOfRangeItem");
            if (attributes == null || attributes.Count == 0)
            {
                return;
            }

            // CreateRangeDescriptor decides both the display type and the name. A null result
            // (missing label or metadata, or an unhandled data type) drops the element. The item
            // count passed in also chooses between the single and the group descriptor shape.
            var rangeDefinition = CreateRangeDescriptor(range, attributes, deviceIdentifier);
            if (rangeDefinition == null)
            {
                return;
            }

            // With a single item, the range descriptor is paired directly with that item's
            // attribute-backed property, and no group is created.
            if (attributes.Count == 1)
            {
                deviceSelectionObject.RegisterProperty(
                    rangeDefinition,
                    CreateProperty(attributes[0]));
                return;
            }

            // With several items, the group property holds no value and wraps the slot-description
            // element, so the items appear as its children.
            var rangeProperty = new RdmGenericProperty<string>(null, model);
            deviceSelectionObject.RegisterProperty(rangeDefinition, rangeProperty);

            foreach (var attribute in attributes)
            {
                // Item descriptors reuse the range descriptor's converter and get no identifier
                // suffix; an item whose accessibility cannot be determined is skipped. An item of
                // a value type that CreateDescriptor does not handle throws, which ends the loop;
                // the caller's catch absorbs it, and the items already added remain.
                var itemDefinition = CreateDescriptor(attribute, rangeDefinition.Converter, null);
                var itemProperty = CreateProperty(attribute, rangeProperty);
                if (itemProperty != null && itemDefinition != null)
                {
                    deviceSelectionObject.RegisterProperty(itemDefinition, itemProperty);
                }
            }
        }

        /// <summary>
        /// Lists every ushort attribute of the supported-parameters element as a read-only text
        /// child of one group entry, and ignores other attribute types. Each child's name and
        /// description carry the parameter ID in displayed form. Its value is a name taken from the
        /// well-known list, the reserved ranges or a manufacturer label.
        /// </summary>
        private static void RegisterSupportedParameters(RdmDeviceSelectionObject deviceSelectionObject, RdmElement model)
        {
            var parentProperty = new RdmGenericProperty<string>(null, model);
            var parentDescriptor = new RdmGenericPropertyDescriptor<string>(
                model.Identifier,
                RdmAccessibilityClass.Get,
                "Supported Parameters",
                "This parameter lists all parameters supported by the device.",
                "DMX Setting Mode");
            deviceSelectionObject.RegisterProperty(parentDescriptor, parentProperty);

            foreach (var attribute in model.AttributesReadOnly.Values)
            {
                var castedAttribute = attribute as RdmAttribute<ushort>;
                if (castedAttribute == null)
                {
                    continue;
                }

                var parameterId = castedAttribute.Value;
                // When Endian.IsLittleEndian is true, the stored value is byte-swapped before it
                // is shown and range-checked, while the raw value is still used for the well-known
                // lookup and for the description element name. On such a host, a stored 0x0080
                // becomes 0x8000, which is 32768, for display.
                var displayedParameterId = Endian.IsLittleEndian ? Endian.SwapUInt16(parameterId) : parameterId;
                var parameterName = RdmStaticDefs.GetIdentifierByPid((RdmParameterId)parameterId);
                // Unknown IDs are classified by the displayed value: up to 0x7FFF is Reserved,
                // 0x8000 to 0xFFDF is Manufacturer Specific, and 0xFFE0 and above is Reserved
                // again. The 32768 from the example falls in the manufacturer range.
                if (!RdmParameterIdExtenstions.IsWellKnownRdmParameterId((RdmParameterId)parameterId))
                {
                    if (displayedParameterId <= 0x7FFF)
                    {
                        parameterName = "Reserved";
                    }
                    else if (displayedParameterId <= 0xFFDF)
                    {
                        parameterName = "Manufacturer Specific";
                        // A manufacturer-specific ID looks for a sibling /parameterDescription
                        // element named with the raw, unswapped value. A non-empty label there
                        // replaces the generic name; a missing element or label keeps Manufacturer
                        // Specific.
                        var label = model.Parent.GetElement($"/parameterDescription{parameterId}")?.GetAttribute("/label") as RdmAttribute<string>;
                        if (!string.IsNullOrEmpty(label?.Value))
                        {
                            parameterName = label.Value;
                        }
                    }
                    else
                    {
                        parameterName = "Reserved";
                    }
                }

                // The ID is formatted in decimal, so the example gives the name Parameter/32768
                // and the description /32768.
                var description = $"/{displayedParameterId}";
                deviceSelectionObject.RegisterProperty(
                    new RdmGenericPropertyDescriptor<string>(
                        $"Parameter/{displayedParameterId}",
                        RdmAccessibilityClass.Get,
                        "",
                        description),
                    new RdmGenericProperty<string>(parameterName, parentProperty, null));
            }
        }

        /// <summary>
        /// Registers the fixed Device Information fields from the /device element. The UID entry
        /// appears only when the parent ID converts to a fixture identifier, and it holds that
        /// identifier's text form. The ten other fields are attribute-backed and registered in the
        /// order below.
        /// </summary>
        private static void GenerateDevice(RdmDeviceSelectionObject deviceSelectionObject, RdmElement model)
        {
            var fixtureIdentifier = model.Parent.Id.ToFixtureIdentifier();
            if (fixtureIdentifier.HasValue)
            {
                deviceSelectionObject.RegisterProperty(
                    new RdmGenericPropertyDescriptor<string>(
                        "UID",
                        RdmAccessibilityClass.Get,
                        "Unique ID",
                        "The unique identifier of the device.",
                        "Device Information"),
                    new RdmGenericProperty<string>(fixtureIdentifier.Value.ToString(), null, null));
            }

            // If an attribute is missing, reading its Identifier throws a NullReferenceException,
            // which stops this method. The caller's per-entry catch absorbs it, and the fields
            // registered so far remain.
            var attribute = model.GetAttribute("/productCategory");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<RdmProductCategory>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Product Category",
                    "The product category of the device.",
                    "Device Information"),
                new RdmAttributeProperty<RdmProductCategory>(attribute as RdmAttribute<RdmProductCategory>, null));

            attribute = model.GetAttribute("/dmxPersonality");
            // DMX personality and DMX start address are the only settable fields here. The
            // personality converter is built from the attribute itself.
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<byte>(
                    attribute.Identifier,
                    RdmAccessibilityClass.GetSet,
                    "DMX Personality",
                    "The current DMX personality of the device.",
                    "Device Information",
                    converter: new ByteToDmxPersonalityDescriptionConverter(attribute as RdmAttribute<byte>)),
                new RdmAttributeProperty<byte>(attribute as RdmAttribute<byte>, null));

            attribute = model.GetAttribute("/dmxFootprint");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<ushort>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "DMX Footprint",
                    "The number of DMX slots used by the device.",
                    "Device Information"),
                new RdmAttributeProperty<ushort>(attribute as RdmAttribute<ushort>, null));

            attribute = model.GetAttribute("/dmxStartAddress");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<ushort>(
                    attribute.Identifier,
                    RdmAccessibilityClass.GetSet,
                    "DMX Start Address",
                    "The DMX start address of the device.",
                    "Device Information"),
                new RdmAttributeProperty<ushort>(attribute as RdmAttribute<ushort>, null));

            attribute = model.GetAttribute("/deviceModelId");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<ushort>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Device Model ID",
                    "The model identifier of the device.",
                    "Device Information"),
                new RdmAttributeProperty<ushort>(attribute as RdmAttribute<ushort>, null));

            attribute = model.GetAttribute("/protocolVersion");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<RdmVersion>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Protocol Version",
                    "The protocol version supported by the device.",
                    "Device Information"),
                new RdmAttributeProperty<RdmVersion>(attribute as RdmAttribute<RdmVersion>, null));

            attribute = model.GetAttribute("/softwareVersionId");
            // The software version is displayed through the hex-string converter instead of as a
            // plain number.
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<uint>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Software Version ID",
                    "The software version of the device.",
                    "Device Information",
                    converter: new UIntToHexStringConverter()),
                new RdmAttributeProperty<uint>(attribute as RdmAttribute<uint>, null));

            attribute = model.GetAttribute("/personalityCount");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<byte>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Personality Count",
                    "The number of DMX personalities of the device.",
                    "Device Information"),
                new RdmAttributeProperty<byte>(attribute as RdmAttribute<byte>, null));

            attribute = model.GetAttribute("/subDeviceCount");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<ushort>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Sub Device Count",
                    "The number of sub devices of the device.",
                    "Device Information"),
                new RdmAttributeProperty<ushort>(attribute as RdmAttribute<ushort>, null));

            attribute = model.GetAttribute("/sensorCount");
            deviceSelectionObject.RegisterProperty(
                new RdmGenericPropertyDescriptor<byte>(
                    attribute.Identifier,
                    RdmAccessibilityClass.Get,
                    "Sensor Count",
                    "The number of sensors of the device.",
                    "Device Information"),
                new RdmAttributeProperty<byte>(attribute as RdmAttribute<byte>, null));
        }

        /// <summary>
        /// Registers a settable group under /proxiedDevices and one read-only child for each
        /// RdmProductCategoryDetail attribute; other attribute types are ignored. A detail whose
        /// numeric value is 257 is named Message/257, with the description /257.
        /// </summary>
        private static void RegisterProductDetails(RdmDeviceSelectionObject deviceSelectionObject, RdmElement model)
        {
            var property = new RdmGenericProperty<string>(null, model);
            var descriptor = new RdmGenericPropertyDescriptor<string>(
                "/proxiedDevices",
                RdmAccessibilityClass.GetSet,
                "Message Numbers",
                "This parameter supports setting and getting the block of the message numbers.",
                "DMX Setting Mode");
            deviceSelectionObject.RegisterProperty(descriptor, property);

            foreach (var attribute in model.AttributesReadOnly.Values)
            {
                var castedAttribute = attribute as RdmAttribute<RdmProductCategoryDetail>;
                if (castedAttribute != null)
                {
                    var value = (ushort)castedAttribute.Value;
                    var description = $"/{value}";

                    var definition = new RdmGenericPropertyDescriptor<RdmProductCategoryDetail>(
                        $"Message/{value}",
                        RdmAccessibilityClass.Get,
                        "",
                        description);
                    deviceSelectionObject.RegisterProperty(
                        definition,
                        new RdmGenericProperty<RdmProductCategoryDetail>(
                            castedAttribute.Value,
                            property,
                            null));
                }
            }
        }

        /// <summary>
        /// Packs the manufacturer ID, device model ID and software version into one number, which
        /// is appended to descriptor names. Each missing part throws, and the caller turns that
        /// exception into a null selection object.
        /// </summary>
        private static ulong GetDeviceIdentifier(RdmElement rdmElement)
        {
            var productId = rdmElement.GetAttribute("/deviceModelId") as RdmAttribute<ushort>;
            if (productId == null)
            {
                throw new NullReferenceException("Device model ID must not be null");
            }

            var softWareVersionId = rdmElement.GetAttribute("/softwareVersionId") as RdmAttribute<uint>;
            if (softWareVersionId == null)
            {
                throw new NullReferenceException("SoftwareVersionId must not be null");
            }

            // The manufacturer ID comes from the parent's ID, not from an attribute of this
            // element.
            if (rdmElement.Parent.Id.ManufacturerId == null)
            {
                throw new ArgumentException("Manufacturer ID.Value must not be null");
            }

            // The manufacturer ID is shifted 32 bits and the model ID 16 bits, and both are OR'd
            // with the software version. For manufacturer 1, model 2 and software 3, the result is
            // 4294967296 + 131072 + 3 = 4295098371.
            var deviceIdentifier =
                ((ulong)rdmElement.Parent.Id.ManufacturerId.Value << 32) |
                        (ulong)productId.Value << 16 | softWareVersionId.Value;

            return deviceIdentifier;
        }

        /// <summary>
        /// Registers one attribute of model as a top-level property. The attribute name defaults to
        /// the element identifier, so an element /lampState is expected to hold an attribute
        /// /lampState. A missing attribute, or one without an accessibility class, registers
        /// nothing; parentProperty is passed on only as a name suffix.
        /// </summary>
        private static void RegisterAttribute(
            RdmDeviceSelectionObject deviceSelectionObject,
            RdmElement model,
            string name = null,
            TypeConverter converter = null,
            ulong? parentProperty = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = model.Identifier;
            }

            var attribute = model.GetAttribute(name);
            if (attribute == null)
            {
                return;
            }

            var definition = CreateDescriptor(attribute, converter, parentProperty);
            // The property is built without a parent, so it appears at the top level.
            var property = CreateProperty(attribute);

            if (definition != null && property != null)
            {
                deviceSelectionObject.RegisterProperty(definition, property);
            }
        }

        /// <summary>
        /// Maps an attribute to a descriptor whose generic type matches the attribute's value type.
        /// The identifier serves as both the name and the detailed description, and the
        /// accessibility and range come from RdmModelHelper. Returns null when no accessibility
        /// class can be found, and throws NotSupportedException for a value type not listed here.
        /// </summary>
        private static RdmPropertyDescriptorBase CreateDescriptor(RdmAttributeBase attribute, TypeConverter converter = null, ulong? parentProperty = null)
        {
            var name = attribute.Identifier;
            var desc = string.Empty;
            var detailedDesc = name;
            var accl = RdmModelHelper.GetRdmAccessibilityClassFromRdmAttribute(attribute);
            var range = RdmModelHelper.GetRangeForAttribute(attribute);

            if (accl == null)
            {
                return null;
            }

            // A suffix turns /identifyDeviceParameter into /identifyDeviceParameter_4295098371 for
            // the identifier traced in GetDeviceIdentifier.
            if (parentProperty != null)
            {
                name += $"_{parentProperty}";
            }

            var type = attribute.GetValueType();
            if (type == typeof(BitArray))
            {
                return new RdmGenericPropertyDescriptor<BitArray>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(uint))
            {
                return new RdmGenericPropertyDescriptor<uint>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(ushort))
            {
                return new RdmGenericPropertyDescriptor<ushort>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(short))
            {
                return new RdmGenericPropertyDescriptor<short>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(int))
            {
                return new RdmGenericPropertyDescriptor<int>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(bool))
            {
                return new RdmGenericPropertyDescriptor<bool>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(string))
            {
                return new RdmGenericPropertyDescriptor<string>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(byte))
            {
                return new RdmGenericPropertyDescriptor<byte>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(sbyte))
            {
                return new RdmGenericPropertyDescriptor<sbyte>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(DateTime))
            {
                return new RdmGenericPropertyDescriptor<DateTime>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmVersion))
            {
                return new RdmGenericPropertyDescriptor<RdmVersion>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmProductCategory))
            {
                return new RdmGenericPropertyDescriptor<RdmProductCategory>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            // Set-event attributes get their own descriptor type, which takes no range.
            if (type == typeof(RdmSetEventAttribute))
            {
                return new RdmSetEventPropertyDescriptor(name, accl.Value, desc, detailedDesc, "DMX Setting Mode", converter);
            }

            // From here on, the descriptor's generic type is the view-model class that
            // CreateProperty creates for the same value type, not the value type itself.
            if (type == typeof(RdmCommsStatus))
            {
                return new RdmGenericPropertyDescriptor<RdmCommStatusParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmPerformSelfTestStateAttribute))
            {
                return new RdmGenericPropertyDescriptor<RdmPerformSelfTestVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmRecordSensorEventAttribute))
            {
                return new RdmGenericPropertyDescriptor<RdmRecordSensorsParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmCapturePreset))
            {
                return new RdmGenericPropertyDescriptor<RdmCapturePresetParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmPresetPlayback))
            {
                return new RdmGenericPropertyDescriptor<RdmPresetPlaybackParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmLockState))
            {
                return new RdmGenericPropertyDescriptor<RdmLockStateParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            if (type == typeof(RdmResetDeviceEventAttribute))
            {
                return new RdmGenericPropertyDescriptor<RdmResetDeviceParameterVM>(
                    name,
                    accl.Value,
                    desc,
                    detailedDesc,
                    "DMX Setting Mode",
                    converter: converter,
                    range: range);
            }

            // The exception message is the literal text type, not the name of the type, because
            // nameof yields the variable's name.
            throw new NotSupportedException(nameof(type));
        }

        /// <summary>
        /// Wraps an attribute in a property whose type matches what CreateDescriptor produces for
        /// the same value type, and links it to parentProperty when one is given. Each branch casts
        /// the attribute to the class that goes with its value type; if the object is of another
        /// class, the cast gives null to the constructor. Unlisted value types throw
        /// NotSupportedException.
        /// </summary>
        private static RdmPropertyBase CreateProperty(RdmAttributeBase attribute, RdmPropertyBase parentProperty = null)
        {
            var type = attribute.GetValueType();
            if (type == typeof(uint))
            {
                return new RdmAttributeProperty<uint>(attribute as RdmAttribute<uint>, parentProperty);
            }

            if (type == typeof(ushort))
            {
                return new RdmAttributeProperty<ushort>(attribute as RdmAttribute<ushort>, parentProperty);
            }

            if (type == typeof(short))
            {
                return new RdmAttributeProperty<short>(attribute as RdmAttribute<short>, parentProperty);
            }

            if (type == typeof(int))
            {
                return new RdmAttributeProperty<int>(attribute as RdmAttribute<int>, parentProperty);
            }

            if (type == typeof(bool))
            {
                return new RdmAttributeProperty<bool>(attribute as RdmAttribute<bool>, parentProperty);
            }

            if (type == typeof(string))
            {
                return new RdmAttributeProperty<string>(attribute as RdmAttribute<string>, parentProperty);
            }

            if (type == typeof(byte))
            {
                return new RdmAttributeProperty<byte>(attribute as RdmAttribute<byte>, parentProperty);
            }

            if (type == typeof(sbyte))
            {
                return new RdmAttributeProperty<sbyte>(attribute as RdmAttribute<sbyte>, parentProperty);
            }

            if (type == typeof(BitArray))
            {
                return new RdmAttributeProperty<BitArray>(attribute as RdmAttribute<BitArray>, parentProperty);
            }

            if (type == typeof(RdmSetEventAttribute))
            {
                return new RdmSetEventProperty(attribute as RdmSetEventAttribute, parentProperty);
            }

            if (type == typeof(DateTime))
            {
                return new RdmAttributeProperty<DateTime>(attribute as RdmAttribute<DateTime>, parentProperty);
            }

            if (type == typeof(RdmVersion))
            {
                return new RdmAttributeProperty<RdmVersion>(attribute as RdmAttribute<RdmVersion>, parentProperty);
            }

            if (type == typeof(RdmProductCategory))
            {
                return new RdmAttributeProperty<RdmProductCategory>(attribute as RdmAttribute<RdmProductCategory>, parentProperty);
            }

            // Sensor types are handled here for the sensor-definition children, which are
            // registered with explicit descriptors and do not go through CreateDescriptor.
            if (type == typeof(RdmSensorType))
            {
                return new RdmAttributeProperty<RdmSensorType>(attribute as RdmAttribute<RdmSensorType>, parentProperty);
            }

            // The view-model branches receive only the attribute; parentProperty is not passed to
            // them.
            if (type == typeof(RdmCommsStatus))
            {
                return new RdmCommStatusParameterVM(attribute as RdmCommsStatusAttribute);
            }

            if (type == typeof(RdmPerformSelfTestStateAttribute))
            {
                return new RdmPerformSelfTestVM(attribute as RdmPerformSelfTestStateAttribute);
            }

            if (type == typeof(RdmRecordSensorEventAttribute))
            {
                return new RdmRecordSensorsParameterVM(attribute as RdmRecordSensorEventAttribute);
            }

            if (type == typeof(RdmCapturePreset))
            {
                return new RdmCapturePresetParameterVM(attribute as RdmCapturePresetEventAttribute);
            }

            if (type == typeof(RdmPresetPlayback))
            {
                return new RdmPresetPlaybackParameterVM(attribute as RdmPresetPlaybackEventAttribute);
            }

            if (type == typeof(RdmLockState))
            {
                return new RdmLockStateParameterVM(attribute as RdmLockStateEventAttribute);
            }

            if (type == typeof(RdmResetDeviceEventAttribute))
            {
                return new RdmResetDeviceParameterVM(attribute as RdmResetDeviceEventAttribute);
            }

            throw new NotSupportedException(nameof(type));
        }

        /// <summary>
        /// Builds the descriptor for a slot-description range from the table element model, using
        /// the table's label as the display name. Accessibility, data type, sensor unit and prefix
        /// must all be present, or the result is null. The descriptor name is the table identifier
        /// followed by the device identifier, for example /tableOf/Dimmer_4295098371.
        /// </summary>
        private static RdmPropertyDescriptorBase CreateRangeDescriptor(
            RdmElement model,
            List<RdmAttributeBase> attributes,
            ulong deviceIdentifier)
        {
            var name = model.GetAttribute("/label") as RdmAttribute<string>;
            if (string.IsNullOrEmpty(name?.Value))
            {
                return null;
            }

            var accessibility = model.GetAttribute("/classAccessibility") as RdmAccessibilityClassAttribute;
            var dataType = model.GetAttribute("/rangeDataType") as RdmAttribute<RdmDataType>;
            var rangeSensorUnit = model.GetAttribute("/sensorUnit") as RdmAttribute<RdmSensorUnit>;
            var rangeSensorPrefix = model.GetAttribute("/sensorPrefix") as RdmAttribute<RdmSensorPrefix>;
            var rangeDisplayHints = model.GetAttribute("/rangeDisplayHints") as RdmComparableAttribute;
            // The range object is formed from the table's /rangeMinimumValue and
            // /rangeDisplayHints attributes, and each part is null when its attribute is absent.
            // Only the text, bit-field and numeric single-item descriptors below use it.
            var rangeLowerAndUpperLimits = new RdmPropertyRangeAttribute(
                (model.GetAttribute("/rangeMinimumValue") as RdmComparableAttribute)?.Value,
                rangeDisplayHints?.Value);

            if (dataType == null || rangeSensorUnit == null || accessibility == null || rangeSensorPrefix == null)
            {
                return null;
            }

            var description = $"{model.Identifier}_{deviceIdentifier}";
            var name1 = name.Value;
            // More than one item makes the descriptor a text group header. The header gets the
            // unit converter, but no unit suffix and no data-type mapping.
            var isComplexType = attributes.Count != 1;
            var converter = new SensorValueToStringConverter(rangeSensorUnit.Value, rangeSensorPrefix.Value);

            if (isComplexType)
            {
                return new RdmGenericPropertyDescriptor<string>(
                    description,
                    accessibility.Value,
                    "",
                    name1,
                    "DMX Setting Mode",
                    null,
                    converter);
            }

            // Only single-item descriptors get the unit added to the display name, so a label
            // Dimmer with a unit other than NONE becomes Dimmer followed by the lookup table's
            // unit name in brackets.
            if (rangeSensorUnit.Value != RdmSensorUnit.NONE)
            {
                var unitName = RdmSensorUnitLookupTable.GetUnitName(rangeSensorUnit.Value);
                name1 += $" [{unitName}]";
            }

            switch (dataType.Value)
            {
                // A boolean range is shown only when it is settable, as a set-event descriptor. A
                // read-only boolean returns null, and RegisterRange then registers nothing for it.
                case RdmDataType.BOOL:
                    return accessibility.Value == RdmAccessibilityClass.GetSet
                        ? new RdmSetEventPropertyDescriptor(
                            description,
                            accessibility.Value,
                            "",
                            name1,
                            "DMX Setting Mode",
                            null)
                        : null;
                // Text and bit-field ranges get no converter; the numeric types below use the
                // sensor unit converter.
                case RdmDataType.STRING:
                    return new RdmGenericPropertyDescriptor<string>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.BIT_FIELD:
                    return new RdmGenericPropertyDescriptor<BitArray>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.INT8:
                    return new RdmGenericPropertyDescriptor<sbyte>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.INT32:
                    return new RdmGenericPropertyDescriptor<int>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.INT16:
                    return new RdmGenericPropertyDescriptor<short>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.UINT8:
                    return new RdmGenericPropertyDescriptor<byte>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.UINT32:
                    return new RdmGenericPropertyDescriptor<uint>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
                case RdmDataType.UINT16:
                    return new RdmGenericPropertyDescriptor<ushort>(
                        description,
                        accessibility.Value,
                        "",
                        name1,
                        "DMX Setting Mode",
                        converter: converter,
                        range: rangeLowerAndUpperLimits);
            }

            // Data types not listed above yield null, so their ranges are not shown.
            return null;
        }

        /// <summary>
        /// Returns null when the sibling capabilities element is missing or has no /languageCode
        /// attributes. Non-string attributes are skipped, so the result can still be a converter
        /// with an empty dictionary.
        /// </summary>
        private static TypeConverter CreateLanguageConverter(RdmElement model)
        {
            var capabilitiesElement = model.Parent.GetElement("/languageCapabilities");
            if (capabilitiesElement == null)
            {
                return null;
            }

            var languages = new Dictionary<string, string>();
            var attributes = capabilitiesElement.GetAttributesByPrefix("/languageCode");
            if (attributes.Count == 0)
            {
                return null;
            }

            foreach (var attribute in attributes)
            {
                var languageAttribute = attribute as RdmAttribute<string>;
                if (languageAttribute == null)
                {
                    continue;
                }

                var languageCode = languageAttribute.Value;
                string languageName;
                try
                {
                    // CultureInfo.GetCultureInfo throws CultureNotFoundException for a code it
                    // does not recognise, and the raw code is then shown as its own name. A
                    // repeated code overwrites the earlier entry.
                    languageName = CultureInfo.GetCultureInfo(languageCode).EnglishName;
                }
                catch (CultureNotFoundException)
                {
                    languageName = languageCode;
                }

                languages[languageCode] = languageName;
            }

            return new ValueToDescriptionDictionaryConverter<string>(languages);
        }

        /// <summary>
        /// Builds a byte-to-label map from every sibling /dmxPersonalityDescription element. It is
        /// all or nothing: one element missing its personality number or label makes the whole
        /// converter null, and the caller then registers nothing. Two elements with the same number
        /// keep the later label.
        /// </summary>
        private static TypeConverter CreatePersonalityDescriptionConverter(RdmElement model)
        {
            var descriptionElements = model.Parent.GetElementsByPrefix("/dmxPersonalityDescription");
            if (descriptionElements.Count == 0)
            {
                return null;
            }

            var descriptions = new Dictionary<byte, string>();
            foreach (var descriptionElement in descriptionElements)
            {
                var personality = descriptionElement.GetAttribute("/personalityNumber") as RdmAttribute<byte>;
                var label = descriptionElement.GetAttribute("/label") as RdmAttribute<string>;
                if (personality == null)
                {
                    return null;
                }

                if (label == null)
                {
                    return null;
                }

                descriptions[personality.Value] = label.Value;
            }

            return new ValueToDescriptionDictionaryConverter<byte>(descriptions);
        }

        /// <summary>
        /// Chooses a display converter by exact, case-sensitive identifier; the three invert
        /// identifiers share one enum converter. Any other identifier returns null, and the
        /// attribute is then registered without a converter.
        /// </summary>
        private static TypeConverter GetConverter(string name)
        {
            switch (name)
            {
                case "/manufacturerId":
                    return new UIntToHexStringConverter();

                case "/lampOnMode":
                    return new EnumToStringConverter<RdmLampOnMode>();

                case "/lampState":
                    return new EnumToStringConverter<RdmLampState>();

                case "/devicePowerState":
                    return new EnumToStringConverter<RdmPowerState>();

                case "/identifyState":
                    return new EnumToStringConverter<RdmIdentifyState>();

                case "/identifyMode":
                    return new EnumToStringConverter<RdmIdentifyMode>();

                case "/powerOnSelfTest":
                    return new EnumToStringConverter<RdmPowerOnSelfTest>();

                case "/presetMergeMode":
                    return new EnumToStringConverter<RdmPresetMergeMode>();

                case "/statusType":
                    return new EnumToStringConverter<RdmStatusMessageType>();

                case "/panInvert":
                case "/tiltInvert":
                case "/panTiltInvert":
                    return new EnumToStringConverter<RdmPanTiltInvert>();

                case "/displayInvert":
                    return new EnumToStringConverter<RdmDisplayInvert>();
            }

            return null;
        }
    }
}
