using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using log4net;

using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Devices.Configuration;
using Torverex.OldRenderEngine.Dmx.Topology;
using Torverex.OldRenderEngine.Rendering.Data;

namespace Torverex.Sympholight.Engine.Devices
{
    /// <summary>
    /// Utility methods for reading DMX device types from the device library.
    /// </summary>
    internal static class DmxDeviceTypeReader
    {
        /// <summary>
        /// Channel mappings read from the device library, keyed by model id.
        /// Only used while the device library is being read.
        /// </summary>
        private static Dictionary<string, DmxMappingInfo> m_AtypicalMappings;

        private static ILog s_Log;

        /// <summary>  Log4net logger. </summary>
        private static ILog log
        {
            get { return s_Log ?? (s_Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType)); }
        }

        /// <summary>
        /// Reads the DMX device types from the device library.
        /// </summary>
        /// <param name="pathHelper"> Object for path manipulation. </param>
        /// <param name="forceOverride"> True, if the device library shipped with the
        /// system files should be used instead of the configured one; false otherwise.
        /// </param>
        public static SystemDeviceType[] ReadDmxDeviceTypes(IPathHelper pathHelper, bool forceOverride = false)
        {
            List<SystemDeviceType> deviceTypes = new List<SystemDeviceType>(GetSystemDeviceTypes());

            // Filled by the DMXDEVICE2 entries and looked up by the DEVICEDOCUMENT entries of the
            // same read, so a device document only resolves if its ECUEID was read before it in
            // the file. The map is recreated here and cleared again before sorting.
            m_AtypicalMappings = new Dictionary<string, DmxMappingInfo>();
            bool includeNonSympholightDevices = true;
            try
            {
                string dmxDevicesPath = pathHelper.GetPath(
                    RootPathKind.ConfigurationRoot, VersionedPath.DmxDeviceIndex3, @"TorverexDmxDevices.ddx");

                // forceOverride or a missing user library both switch to the shipped file, and
                // only the user library counts as including non-Sympholight devices.
                if (!File.Exists(dmxDevicesPath) || forceOverride)
                {
                    includeNonSympholightDevices = false;

                    dmxDevicesPath = pathHelper.GetPath(
                    RootPathKind.SystemFilesRoot, VersionedPath.DmxDeviceIndex3, @"Files\DmxExports.xml");
                }

                using (XmlReader reader = XmlReader.Create(dmxDevicesPath))
                {
                    // Only version 2 files are read. Any other version or a missing attribute
                    // leaves just the built-in fader types in the list, with no error logged.
                    if (reader.ReadToFollowing("DMXDOCUMENT") &&
                        reader.MoveToAttribute("torverexFileVersion") && reader.ReadContentAsInt() == 2)
                    {
                        reader.MoveToElement();

                        if (reader.ReadToDescendant("BODY"))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    if (reader.Name == "GROUPS")
                                    {
                                        reader.ReadStartElement();

                                        // ReadToNextSibling moves past each GROUP that was fully
                                        // consumed, and ReadEndElement below closes a non-empty
                                        // group. An empty GROUP is skipped without
                                        // ReadStartElement, because it has no end element to read.
                                        while (reader.ReadToNextSibling("GROUP"))
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                if (reader.MoveToAttribute("NAME"))
                                                {
                                                    string category = reader.Value;
                                                    reader.MoveToElement();

                                                    // Steps inside the group so that ReadToNextSibling
                                                    // searches among its children rather than among the
                                                    // groups.
                                                    reader.ReadStartElement();

                                                    while (reader.ReadToNextSibling("DEVICEDOCUMENT"))
                                                    {
                                                        SystemDeviceType deviceType = ReadDmxDevice(reader, category);
                                                        if (deviceType != null)
                                                        {
                                                            deviceTypes.Add(deviceType);
                                                        }
                                                    }
                                                }

                                                // Runs even when the NAME attribute is missing, so a
                                                // nameless group without children would fail here.
                                                // The children of a nameless non-empty group are not
                                                // skipped, so this call throws and falls into the
                                                // catch below.
                                                reader.ReadEndElement();
                                            }
                                        }
                                    }
                                    else if (reader.Name == "DEVICES")
                                    {
                                        reader.ReadStartElement();

                                        while (reader.ReadToNextSibling("GROUP"))
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                if (reader.MoveToAttribute("NAME"))
                                                {
                                                    string category = reader.Value;
                                                    reader.MoveToElement();

                                                    reader.ReadStartElement();

                                                    while (reader.ReadToNextSibling("DMXDEVICE2"))
                                                    {
                                                        SystemDeviceType deviceType = ReadDeviceDescriptor(reader, category);
                                                        if (deviceType != null)
                                                        {
                                                            deviceTypes.Add(deviceType);
                                                        }
                                                    }
                                                }

                                                reader.ReadEndElement();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load config: " + ex.Message, ex);
                // Only the configured library gets a second chance: the retry reads the shipped
                // file with forceOverride set, and a failure there leaves this flag false, so the
                // recursion stops after one step. Types read before the failure are dropped,
                // because the retry builds its own list.
                if (includeNonSympholightDevices)
                {
                    // The retry recreates m_AtypicalMappings, so no mappings from the failed read
                    // leak into it.
                    return ReadDmxDeviceTypes(pathHelper, true);
                }
            }

            m_AtypicalMappings.Clear();

            // Ordering rule: fixtures with manufacturer "Torverex" or "-" come first, then the other
            // manufacturers by logical (number-aware) name order. Within one manufacturer,
            // fixtures sort by display name. Both built-in faders use "Torverex", so they fall into
            // the first group.
            deviceTypes.Sort(
                (a, b) =>
                {
                    string aManufacturerName = a.ManufacturerDisplayName;
                    string bManufacturerName = b.ManufacturerDisplayName;

                    // "-" counts as the vendor itself, so those devices share the first group.
                    if (aManufacturerName == "-")
                    {
                        aManufacturerName = "Torverex";
                    }
                    if (bManufacturerName == "-")
                    {
                        bManufacturerName = "Torverex";
                    }

                    int manufacturerNameCompare;

                    // Each flag records whether its side of the comparison is a vendor device.
                    bool blueFrogManufactured = aManufacturerName == "Torverex";
                    bool greenFrogManufactured = bManufacturerName == "Torverex";

                    if (blueFrogManufactured && greenFrogManufactured)
                    {
                        manufacturerNameCompare = 0;
                    }
                    else if (blueFrogManufactured)
                    {
                        manufacturerNameCompare = -1;
                    }
                    else if (greenFrogManufactured)
                    {
                        manufacturerNameCompare = 1;
                    }
                    else
                    {
                        manufacturerNameCompare = StringLogicalComparer.Compare(aManufacturerName, bManufacturerName);
                    }


                    if (manufacturerNameCompare == 0)
                    {
                        return StringLogicalComparer.Compare(a.DisplayName, b.DisplayName);
                    }

                    return manufacturerNameCompare;
                }
            );

            return deviceTypes.ToArray();
        }

        /// <summary>
        /// Constructs the built-in system device types: generic RGB and RGBW faders.
        /// </summary>
        /// <returns> Collection of system device types. </returns>
        private static IEnumerable<SystemDeviceType> GetSystemDeviceTypes()
        {
            List<SystemDeviceType> result = new List<SystemDeviceType>();

            SystemDeviceType rgbFaderType =
            new SystemDeviceType(
                "Torverex",                         //manufacturerDispalyName
                null,                           //manufacturerId
                "Generic RGB Fader",            // displayName
                null,                           //type
                "Generic_RGB_Fader",            // modelId
                false,                          // hidden
                null,                           // descriptors
                null                            // icon
            );
            // The generic faders are single-box devices of 80 x 80 with power 5 and no reversing,
            // snake routing or mirroring. They span 3 (RGB) or 4 (RGBW) channels starting at
            // offset 0.
            DmxSystemDeviceTypeConfigurator.Configure
            (
                rgbFaderType, DmxRgbFaderFunctionDescriptor.Type, 1, 1, 80, 80, 5, false, false, false, false, 3,
                ColorDefaults.DefaultDmxrgb24ChannelMapping, ColorDefaults.GenericRgbFaderFunc, 0, 3, null, false
            );
            result.Add(rgbFaderType);

            SystemDeviceType rgbwFaderType =
            new SystemDeviceType(
               "Torverex",                         //manufacturerDispalyName
               null,                           //manufacturerId
               "Generic RGBW Fader",           //displayName
               null,                           //type
               "Generic_RGBW_Fader",           //modelId
               false,                          //hidden
               null,                           //descriptors
               null                            //icon
            );
            DmxSystemDeviceTypeConfigurator.Configure
            (
                rgbwFaderType, DmxRgbwFaderFunctionDescriptor.Type, 1, 1, 80, 80, 5, false, false, false, false, 4,
                ColorDefaults.DefaultDmxrgbw32ChannelMapping, ColorDefaults.GenericRgbwFaderFunc, 0, 4, null, false
            );
            result.Add(rgbwFaderType);

            return result;
        }

        /// <summary>
        /// Extension method for reading numbers from xml
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the number. </param>
        /// <returns> Parsed number. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static double GetAttributeDouble(this XmlReader reader, string identifier)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    // The invariant culture makes "1.5" parse the same on every system locale.
                    return Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    throw new XmlException(
                        "Attribute " + identifier + " was not a valid double.", exception);
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Extension method for reading number from xml
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the number. </param>
        /// <returns> Parsed number. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static int GetAttributeInt(this XmlReader reader, string identifier)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    return int.Parse(reader.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    throw new XmlException(
                        "Attribute " + identifier + " was not a valid integer.", exception);
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Extension method for reading number from xml.
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the number. </param>
        /// <param name="optional"> Whether to continue when it is not present. </param>
        /// <returns> Nullable parsed number. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static int? GetAttributeInt(this XmlReader reader, string identifier, bool optional)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    return int.Parse(reader.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    throw new XmlException(
                        "Attribute " + identifier + " was not a valid integer.", exception);
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else if (optional)
            {
                return null;
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Extension method for reading number from xml
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the number. </param>
        /// <returns> Parsed number. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static uint GetAttributeUInt(this XmlReader reader, string identifier)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    return uint.Parse(reader.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    throw new XmlException(
                        "Attribute " + identifier + " was not a valid integer.", exception);
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Extension method for reading string value from xml
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the string. </param>
        /// <returns> Attribute value. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static string GetAttributeString(this XmlReader reader, string identifier)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    return reader.Value;
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Extension method for reading string value from xml
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="identifier"> Identifier of the string. </param>
        /// <param name="optional"> Whether to continue when the identifier is not present.
        /// </param>
        /// <returns> Attribute value; null, if identifier is not present but optional is
        /// true. </returns>
        /// <exception cref="XmlException"> Is thrown: If the identifier is not present.
        /// </exception>
        private static string GetAttributeString(this XmlReader reader, string identifier, bool optional)
        {
            if (reader.MoveToAttribute(identifier))
            {
                try
                {
                    return reader.Value;
                }
                finally
                {
                    reader.MoveToElement();
                }
            }
            else if (optional)
            {
                return null;
            }
            else
            {
                throw new XmlException("Attribute " + identifier + " is missing.");
            }
        }

        /// <summary>
        /// Reads the channel mappings of a DMX device, remembers them by model id and
        /// creates a corresponding device type.
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="category"> Category of the device. </param>
        /// <returns> System device type, based on this device's properties; null, if
        /// the device could not be read. </returns>
        private static SystemDeviceType ReadDeviceDescriptor(XmlReader reader, string category)
        {
            try
            {
                double width = GetAttributeDouble(reader, "WIDTH");
                double height = GetAttributeDouble(reader, "HEIGHT");
                double power = GetAttributeDouble(reader, "WATT");
                string modelId = GetAttributeString(reader, "ECUEID");
                string displayName = GetAttributeString(reader, "NAME");
                // The MANUFACTURERNAME attribute is parsed as a yyyyMMdd date further down and
                // serves only to pick the newest of duplicate definitions.
                string dateString = GetAttributeString(reader, "MANUFACTURERNAME", true);
                int? autoDetectable = GetAttributeInt(reader, "AUTODETECTABLE", true);
                bool autoCreate = autoDetectable.HasValue && autoDetectable.Value != 0;
                int? optional = GetAttributeInt(reader, "OPTIONAL", true);
                // A missing OPTIONAL attribute counts as 0, so the device stays visible. Any
                // non-zero value hides it.
                bool hidden = optional.GetValueOrDefault() != 0;
                string canvasName = GetAttributeString(reader, "CANVASNAME", true);
                string gadgetName = GetAttributeString(reader, "GADGETNAME", true);


                DeviceFunctionType type = null;
                uint channelCount = GetAttributeUInt(reader, "CHANNELCOUNT");
                uint numChannels = 0;
                DmxChannelMapping mapping = null;
                DeviceFunctionChannelDescriptor defaultDeviceFunction = null;
                // boxPitch starts at the maximum value so the first Min call takes the first
                // offset. It ends as the lowest zero-based offset, and boxSize as the highest.
                uint boxPitch = UInt32.MaxValue, boxSize = 0;

                // A missing or non-positive wattage is replaced by 1.0, so later power
                // calculations never see zero or a negative value.
                if (power <= 0)
                    power = 1.0;

                List<DmxChannelMappingDescriptor> channels = new List<DmxChannelMappingDescriptor>();
                // ReadSubtree confines the DOM load to this DMXDEVICE2 element. When the subtree
                // reader is disposed or fully read, the outer reader sits on the element's end, so
                // the caller's ReadToNextSibling can continue.
                XmlReader mappingsReader = reader.ReadSubtree();

                XmlDocument doc = new XmlDocument();
                doc.Load(mappingsReader);

                XmlElement root = doc.DocumentElement;
                if (root == null)
                {
                    return null;
                }

                // The cast assumes every child is an element. Text or comment nodes here would
                // make the foreach throw an InvalidCastException, which the XmlException catch
                // does not handle.
                foreach (XmlElement mapping2 in root.ChildNodes)
                {
                    switch (mapping2.Name)
                    {
                        case "MAPPING":
                            // Colour and intensity mappings must not be mixed in one device. A
                            // device that mixes them is dropped.
                            if (type != null && type != DmxRgbFaderFunctionDescriptor.Type)
                            {
                                return null;
                            }
                            type = DmxRgbFaderFunctionDescriptor.Type;

                            string name = mapping2.GetAttribute("NAME");
                            string strOffset = mapping2.GetAttribute("OFFSET");
                            string document = mapping2.GetAttribute("FUNCTIONPART");

                            mapping2.GetAttribute("EFFECT");
                            mapping2.GetAttribute("DY");
                            // Only Field parts describe channels. Other entries still fix the
                            // function type but add no channel.
                            if ("Field" != document)
                            {
                                continue;
                            }

                            ChannelType ct = GetColorChannelTypeForName(name);
                            int offset;
                            // Offsets in the file are one-based, so 0, negative or unparsable
                            // offsets and unknown colour names are skipped. An offset of 3 becomes
                            // channel 2.
                            if (ct == null || !int.TryParse(strOffset, out offset) || offset <= 0)
                            {
                                continue;
                            }
                            offset--;
                            channels.Add(new DmxChannelMappingDescriptor
                            (
                                offset, 1, ColorDefaults.DmxChannelEncoding, ct
                            ));
                            boxPitch = Math.Min((uint)offset, boxPitch);
                            boxSize = Math.Max((uint)offset, boxSize);
                            break;
                        case "INTENSITYMAPPING":
                            if (type != null && type != DmxIntensityFaderFunctionDescriptor.Type)
                            {
                                return null;
                            }
                            type = DmxIntensityFaderFunctionDescriptor.Type;

                            name = mapping2.GetAttribute("NAME");
                            strOffset = mapping2.GetAttribute("OFFSET");
                            document = mapping2.GetAttribute("FUNCTIONPART");

                            mapping2.GetAttribute("EFFECT");
                            mapping2.GetAttribute("DY");
                            if ("Field" != document)
                            {
                                continue;
                            }

                            // "Master" maps to the channel type named "Intensity". Unknown names
                            // fall back to the generic intensity channel, so an intensity entry
                            // never gets dropped for its name.
                            if ("Master" == name)
                            {
                                name = "Intensity";
                            }
                            ct = GetColorChannelTypeForName(name);
                            if (ct == null)
                            {
                                ct = IntensityDefaults.IntensityChannel;
                            }

                            if (int.TryParse(strOffset, out offset) && offset > 0)
                            {
                                offset--;
                                channels.Add(new DmxChannelMappingDescriptor
                                (
                                    offset, 1, IntensityDefaults.DmxChannelEncoding, ct
                                ));
                                boxPitch = Math.Min((uint)offset, boxPitch);
                                boxSize = Math.Max((uint)offset, boxSize);
                            }
                            break;
                    }
                }
                // A device with no usable channel yields no type and no remembered mapping. The
                // debug message is only written for visible devices.
                if (channels.Count == 0)
                {
                    if (!hidden)
                    {
                        log.Debug("DMX device " + displayName
                            + " without mappings in store " + category + ".");
                    }

                    return null;
                }
                else if (type == DmxIntensityFaderFunctionDescriptor.Type)
                {
                    // An intensity device with both cold-white and warm-white channels is handled
                    // as a colour device, with its channels re-encoded for colour. Any other
                    // intensity device has every channel reduced to the generic intensity channel.
                    if (channels.Any(m => m.ChannelType == ColorDefaults.DefaultChannelsColdWhite) &&
                        channels.Any(m => m.ChannelType == ColorDefaults.DefaultChannelsWarmWhite))
                    {
                        type = DmxRgbFaderFunctionDescriptor.Type;

                        channels = new List<DmxChannelMappingDescriptor>(channels.Select(
                                o => new DmxChannelMappingDescriptor(o.Offset, o.Length, ColorDefaults.DmxChannelEncoding, o.ChannelType)));
                    }
                    else
                    {
                        channels = new List<DmxChannelMappingDescriptor>(channels.Select(
                                o => new DmxChannelMappingDescriptor(o.Offset, o.Length, IntensityDefaults.DmxChannelEncoding, IntensityDefaults.IntensityChannel)));
                    }
                }

                if (type == DmxRgbFaderFunctionDescriptor.Type)
                {
                    // Exactly four channels with red, green, blue and white become an RGBW fader,
                    // whatever their order. The mapping name is built from the first letters of
                    // the channel types in offset order, and each channel counts as 8 bits, so
                    // four channels give a "32-bit" name.
                    if (ContainsRedGreenBlueWhiteChannels(channels))
                    {
                        type = DmxRgbwFaderFunctionDescriptor.Type;

                        string mappingName = channels.Select(c => c.ChannelType)
                            .Aggregate("", (r, c) => r + c.Name.Substring(0, 1));

                        mapping = new DmxChannelMapping(
                            String.Format("{0}-bit RGB-mapping ({1})", channels.Count * 8, mappingName), channels);
                        defaultDeviceFunction = new RgbwDeviceFunctionDescriptor(
                            new ColorProfile("DeviceFunction" + mappingName,
                                channels.Select(c => c.ChannelType))
                        );
                    }
                    else
                    {
                        mapping = GetRGBMapping(channels);


                        if (mapping != null)
                        {
                            // Indexing throws KeyNotFoundException, not XmlException, if a default
                            // mapping has no entry. That exception escapes this method and aborts
                            // the whole library read.
                            defaultDeviceFunction = ColorDefaults.DefaultFaderFuncPerMapping[mapping];
                        }
                        else
                        {
                            string mappingName = channels.Select(c => c.ChannelType)
                                .Aggregate("", (r, c) => r + c.Name.Substring(0, 1));

                            mapping = new DmxChannelMapping(
                                String.Format("{0}-bit RGB-mapping ({1})", channels.Count * 8, mappingName), channels);
                            defaultDeviceFunction = new ColorDeviceFunctionDescriptor(
                                new ColorProfile("DeviceFunction" + mappingName,
                                    channels.Select(c => c.ChannelType))
                            );
                        }
                    }
                }
                else if (type == DmxIntensityFaderFunctionDescriptor.Type)
                {
                    mapping = GetIntensityMapping(channels);

                    if (mapping != null)
                    {
                        defaultDeviceFunction = IntensityDefaults.DefaultFaderFuncPerMapping[mapping];
                    }
                    else if (channels.Count == 1)
                    {
                        mapping = new DmxChannelMapping(
                            String.Format("{0}-bit intensity mapping", channels.Count * 8), channels);
                        defaultDeviceFunction = IntensityDefaults.GenericIntensityFaderFunc;
                    }
                    else
                    {
                        return null;
                    }
                }


                numChannels = channelCount;

                DateTime date;
                // The pattern "yyyy" with "MMdd" is applied to the MANUFACTURERNAME value. A null
                // or non-matching value gives MinValue, which marks the entry as undated.
                if (!DateTime.TryParseExact
                (
                    dateString, "yyyyMMdd",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out date
                ))
                {
                    date = DateTime.MinValue;
                }

                DmxMappingInfo newInfo = new DmxMappingInfo {
                    Mapping = mapping,
                    DefaultDeviceFunction = defaultDeviceFunction,
                    FunctionType = type,
                    NumChannels = numChannels,
                    Date = date
                }
                ;

                // Duplicate model ids: if either entry is undated, the conflict is logged and this
                // entry yields no type, while the first mapping is kept. Otherwise the later date
                // wins the mapping, but a device type is still returned here for each duplicate.
                if (m_AtypicalMappings.TryGetValue(modelId, out DmxMappingInfo currentInfo))
                {

                    if (newInfo.Date == DateTime.MinValue ||
                        currentInfo.Date == DateTime.MinValue)
                    {
                        log.WarnFormat("More than one mapping definition found for device with id {0} in {1}", modelId, displayName);
                        return null;
                    }
                    else if (newInfo.Date > currentInfo.Date)
                    {
                        m_AtypicalMappings[modelId] = newInfo;
                    }
                }
                else
                {
                    m_AtypicalMappings.Add(modelId, newInfo);
                }


                if (type != null)
                {
                    SystemDeviceType deviceType =
                         new SystemDeviceType(
                             category,  //manufacturerDispalyName
                             canvasName,  //manufacturerId
                             displayName,   //displayName
                             gadgetName,  //type
                             modelId,  //modelId
                             hidden,   //hidden
                             null,  //descriptors
                             null  //icon
                         );

                    // A descriptor-only device is one box of width x height, with its first offset
                    // boxPitch as the start channel and CHANNELCOUNT as the total. If every
                    // channel were skipped, boxPitch would stay at the maximum value, but the
                    // empty check above prevents that.
                    DmxSystemDeviceTypeConfigurator.Configure
                    (
                        deviceType, type, 1, 1, height, width, power, false, false, false, false,
                        numChannels, mapping, defaultDeviceFunction, boxPitch, channelCount, null, autoCreate
                    );
                    return deviceType;
                }
            }
            catch (XmlException exception)
            {
                log.Error("Failed to load config: " + exception.Message, exception);
            }
            return null;
        }

        /// <summary>
        /// Checks, if the collection of channel mappings have 4 channels:
        /// red, green, blue and white.
        /// </summary>
        /// <param name="channels"> Channels to check. </param>
        /// <returns> True, if contains RGBW; false, otherwise.  </returns>
        private static bool ContainsRedGreenBlueWhiteChannels(List<DmxChannelMappingDescriptor> channels)
        {
            if (channels.Count == 4)
            {
                bool hasRed = false, hasGreen = false, hasBlue = false, hasWhite = false;

                foreach (DmxChannelMappingDescriptor c in channels)
                {
                    if (c.ChannelType == ColorDefaults.DefaultChannelsRed)
                    {
                        hasRed = true;
                    }
                    else if (c.ChannelType == ColorDefaults.DefaultChannelsGreen)
                    {
                        hasGreen = true;
                    }
                    else if (c.ChannelType == ColorDefaults.DefaultChannelsBlue)
                    {
                        hasBlue = true;
                    }
                    else if (c.ChannelType == ColorDefaults.DefaultChannelsWhite)
                    {
                        hasWhite = true;
                    }
                }

                return hasRed & hasBlue & hasGreen & hasWhite;
            }

            return false;
        }

        /// <summary>
        /// Reads a device document whose layout refers to a mapping read before by
        /// model id and creates the corresponding device type.
        /// </summary>
        /// <param name="reader"> Xml reader. </param>
        /// <param name="category"> Category of the device. </param>
        /// <returns> Dmx device type; null, if no mapping is known for the device or it
        /// does not fit into a DMX universe. </returns>
        private static SystemDeviceType ReadDmxDevice(XmlReader reader, string category)
        {
            try
            {
                double width = GetAttributeDouble(reader, "WIDTH");
                double height = GetAttributeDouble(reader, "HEIGHT");
                double power = GetAttributeDouble(reader, "WATT");
                string modelId = GetAttributeString(reader, "ECUEID");
                string displayName = GetAttributeString(reader, "NAME");
                int? autoDetectable = GetAttributeInt(reader, "AUTODETECTABLE", true);
                bool autoCreate = autoDetectable.HasValue && autoDetectable.Value != 0;
                bool hidden = GetAttributeInt(reader, "OPTIONAL", true).GetValueOrDefault() != 0;
                string canvasName = GetAttributeString(reader, "CANVASNAME", true);
                string gadgetName = GetAttributeString(reader, "GADGETNAME", true);

                if (power <= 0)
                    power = 1.0;

                // The attribute holds an embedded XML fragment written with single quotes. The
                // quotes are swapped for double quotes before parsing, so a value that itself
                // contains an apostrophe will be altered.
                XmlReader mappingsReader = XmlReader.Create(new StringReader(
                    GetAttributeString(reader, "DMXDEVICE2").Replace("'", "\"")));

                if (mappingsReader.ReadToFollowing("MAPPING"))
                {
                    // These WIDTH and HEIGHT are box counts from the embedded mapping, not the
                    // physical size read above. They divide the physical size into the size of one
                    // box.
                    int boxWidth = mappingsReader.GetAttributeInt("WIDTH");
                    int boxHeight = mappingsReader.GetAttributeInt("HEIGHT");

                    DeviceFunctionType type = null;
                    uint numChannels = 0;
                    DmxChannelMapping dmxDeviceChannelMapping = null;
                    DeviceFunctionChannelDescriptor defaultDeviceFunction = null;

                    DmxMappingInfo info;
                    // Without a mapping read earlier from a DMXDEVICE2 entry with this ECUEID,
                    // type stays null and the device is skipped without any log entry.
                    if (m_AtypicalMappings.TryGetValue(modelId, out info))
                    {
                        dmxDeviceChannelMapping = info.Mapping;
                        type = info.FunctionType;
                        defaultDeviceFunction = info.DefaultDeviceFunction;
                        numChannels = info.NumChannels;
                    }

                    if (type != null)
                    {
                        bool reverseChannels = mappingsReader.GetAttributeInt("REVERSED") != 0;
                        bool snakeRouting = mappingsReader.GetAttributeString("ROUTING") == "SNAKE";
                        bool mirrorX = mappingsReader.GetAttributeInt("MIRRORX") != 0;
                        bool mirrorY = mappingsReader.GetAttributeInt("MIRRORY") != 0;
                        uint startChannel = mappingsReader.GetAttributeUInt("STARTCHANNEL");
                        uint trailingChannels = mappingsReader.GetAttributeUInt("TRAILINGCHANNELS");
                        // Channel span of the whole device: start offset plus one block of
                        // numChannels per box, then the trailing channels. Example: start 0, 4 x 2
                        // boxes of 3 channels, 2 trailing gives 0 + 8*3 + 2 = 26. A negative box
                        // count wraps round in the cast and yields a huge value, which the 512
                        // check then rejects.
                        uint totalChannels = startChannel + (uint)(boxHeight * boxWidth) * numChannels + trailingChannels;
                        // Read before the size check, so a malformed remapping throws even for
                        // devices that would be rejected as too large.
                        Dictionary<int, Dictionary<int, int>> channelRemapping = ReadChannelRemapping(mappingsReader);

                        // 512 is the channel count of one DMX universe. A device that does not fit
                        // is dropped instead of being split.
                        if (totalChannels > 512)
                        {
                            if (!hidden)
                            {
                                log.DebugFormat("DMX device {0} in {1} does not fit into a DMX universe.", displayName, category);
                            }
                            return null;
                        }

                        SystemDeviceType deviceType =
                             new SystemDeviceType(
                                 category,  //manufacturerDispalyName
                                 canvasName,  //manufacturerId
                                 displayName,   //displayName
                                 gadgetName,  //type
                                 modelId,  //modelId
                                 hidden,   //hidden
                                 null,  //descriptors
                                 null  //icon
                             );

                        DmxSystemDeviceTypeConfigurator.Configure
                        (
                            deviceType, type, boxHeight, boxWidth, height / boxHeight, width / boxWidth, power,
                            reverseChannels, snakeRouting, mirrorX, mirrorY,
                            numChannels, dmxDeviceChannelMapping, defaultDeviceFunction,
                            startChannel, totalChannels, channelRemapping, autoCreate
                        );

                        return deviceType;
                    }
                }
            }
            catch (XmlException exception)
            {
                log.Warn("Failed to read DMX device: " + exception.Message, exception);
            }
            return null;
        }

        /// <summary>
        /// Reads the optional channel remapping of a device, per unit from channel to
        /// target channel.
        /// </summary>
        /// <param name="reader"> Xml reader positioned on the mapping element. </param>
        /// <returns> Remapping per unit; null, if the device has none. </returns>
        private static Dictionary<int, Dictionary<int, int>> ReadChannelRemapping(XmlReader reader)
        {
            // REMAPPED is required here. A missing attribute throws and the whole device is
            // skipped.
            if (reader.GetAttributeInt("REMAPPED") == 0)
            {
                return null;
            }

            Dictionary<int, Dictionary<int, int>> result = new Dictionary<int, Dictionary<int, int>>();

            if (reader.ReadToDescendant("REMAP"))
            {
                do
                {
                    int unit = reader.GetAttributeInt("UNIT");
                    int channel = reader.GetAttributeInt("FROM");
                    int target = reader.GetAttributeInt("TO");

                    if (!result.ContainsKey(unit))
                    {
                        result.Add(unit, new Dictionary<int, int>());
                    }
                    // Remapping per unit from the FROM channel to the TO channel. A repeated UNIT
                    // and FROM pair keeps the last target.
                    result[unit][channel] = target;
                }
                while (reader.ReadToNextSibling("REMAP"));
            }

            return result;
        }

        /// <summary>
        /// Looks up a known color channel type by its name.
        /// </summary>
        /// <param name="name"> Name of the channel. </param>
        /// <returns> Channel type; null, if none has that name. </returns>
        private static ChannelType GetColorChannelTypeForName(string name)
        {
            // Linear search over the dictionary keys that returns the first name match. Null or an
            // unknown name gives null.
            return ColorDefaults.ColorChannelDictionary.Keys.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// Finds the default color mapping that consists of exactly the given channels.
        /// </summary>
        /// <param name="channels"> Channels of the device. </param>
        /// <returns> Matching default mapping; null, if there is none. </returns>
        private static DmxChannelMapping GetRGBMapping(ICollection<DmxChannelMappingDescriptor> channels)
        {
            // Two-way containment selects the default mapping whose channel set equals the
            // device's, ignoring order. It depends on DmxChannelMappingDescriptor equality, which
            // covers offset, encoding and type. An empty channel list would match a default
            // mapping with no channels.
            return ColorDefaults.DefaultChannelMappings
                .Where(m =>
                {
                    bool containsAll = true;
                    foreach (DmxChannelMappingDescriptor channel in channels)
                    {
                        if (!m.Channels.Contains(channel))
                        {
                            containsAll = false;
                            break;
                        }
                    }
                    return containsAll;
                })
                .FirstOrDefault(m => m.Channels.All(channels.Contains));
        }

        /// <summary>
        /// Finds the default intensity mapping that consists of exactly the given channels.
        /// </summary>
        /// <param name="channels"> Channels of the device. </param>
        /// <returns> Matching default mapping; null, if there is none. </returns>
        private static DmxChannelMapping GetIntensityMapping(List<DmxChannelMappingDescriptor> channels)
        {
            return IntensityDefaults.DefaultChannelMappings
                .Where(m => channels.All(c => m.Channels.Contains(c)))
                .FirstOrDefault(m => m.Channels.All(channels.Contains));
        }

        /// <summary>
        /// Mapping information of a device, as read from the device library.
        /// </summary>
        private struct DmxMappingInfo
        {
            public DmxChannelMapping Mapping;
            public DeviceFunctionChannelDescriptor DefaultDeviceFunction;
            public DeviceFunctionType FunctionType;
            public uint NumChannels;
            public DateTime Date;
        }
    }
}
