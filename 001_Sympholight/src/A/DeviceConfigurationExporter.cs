/*
 * Writes a plain-text export of the system configuration: one line per layout, then lines for each
 * device's DMX inputs, addresses, layout placement and DMX outputs, then fixed footer lines. The
 * constructor takes the system, device and layout models from the running instance and fills the
 * type-name map. Export opens the file and hands the writer to Write, which walks layouts and then
 * devices, calling the one-line Write helpers. Devices with DMX inputs are named by manufacturer
 * and model, other devices only if their type has an entry in the name map. A bus is written as
 * its position in the system model's bus list, so indices in the file follow that list's order at
 * export time.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using Torverex.Devices.Arrangement;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Configuration.Types;
    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces.Dmx.Topology;
    using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
    using log4net;
    using SympholightCore.AppConfiguration;
    internal sealed class DeviceConfigurationExporter
    {
        private readonly ISystemModel systemModel;
        private readonly IDevicesManager devicesManager;
        private readonly LayoutModel layoutModel;
        private readonly ILog log = LogManager.GetLogger(MF.IQ(4123), MF.IQ(42544));
        /// <summary>
        /// Maps each supported controller type to the type text written for it; a device that has
        /// no DMX inputs and whose type has no entry here is left out of the export and only
        /// logged.
        /// </summary>
        private readonly Dictionary<ISystemDeviceType, string> deviceTypeNames = new Dictionary<ISystemDeviceType, string>();
        private List<string> nameList = new List<string>()
        {
            MF.IQ(42571), MF.IQ(42584), MF.IQ(42601), MF.IQ(42618), MF.IQ(42647), MF.IQ(42672), MF.IQ(42693), MF.IQ(42708), MF.IQ(42723), MF.IQ(42776), MF.IQ(42791), MF.IQ(42816), MF.IQ(42859), MF.IQ(42886), MF.IQ(42927), MF.IQ(42978), MF.IQ(43009), MF.IQ(43030), MF.IQ(43065), MF.IQ(32697), MF.IQ(43102), MF.IQ(43123), MF.IQ(43134), MF.IQ(43185), MF.IQ(43232)
        };
        public DeviceConfigurationExporter(SympholightInstance instance)
        {
            this.systemModel = instance.Models.SystemModel;
            this.devicesManager = instance.Core.DevicesManager;
            this.layoutModel = instance.Models.LayoutModel;
            // Must run before Export, because Write looks device types up in this map.
            this.InitializeDeviceTypeNames();
        }

        /// <summary>
        /// Any failure while opening or writing the file is logged and passed on to the caller,
        /// and the file may be left partly written.
        /// </summary>
        public void Export(string path)
        {
            try
            {
                // The using block disposes the writer, flushing buffered text into the file, even
                // when Write throws.
                using (StreamWriter writer = new StreamWriter(path))
                {
                    this.Write(writer);
                }
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the same exception with its stack trace, so the caller
                // still sees the failure after it is logged.
                this.log.Error(ex.Message, ex);
                throw;
            }
        }

        private void InitializeDeviceTypeNames()
        {
            // Dictionary.Add throws on a duplicate key, so each device type can appear only once
            // in this list.
            this.deviceTypeNames.Add(SymplNodeTypes.SymplDmx, MF.IQ(35263));
            this.deviceTypeNames.Add(SymplNodeTypes.SymplEpix, MF.IQ(35282));
            this.deviceTypeNames.Add(SymplNodeTypes.SymplPixel, MF.IQ(35305));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerClassic, MF.IQ(35328));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerPro, MF.IQ(35341));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerProepix, MF.IQ(35362));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerS2, MF.IQ(35395));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerXt, MF.IQ(35414));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.ButlerXt2, MF.IQ(35433));
            this.deviceTypeNames.Add(LegacyENetControllerTypes.Eth2Dali, MF.IQ(35454));
        }
        private void Write(StreamWriter writer)
        {
            // Read once so that every bus index written below refers to the same list; IndexOf
            // returns -1 for a bus that is not in it.
            ReadOnlyCollection<IBus> busses = this.systemModel.Busses;
            foreach (Layout layout in this.layoutModel.Layouts)
            {
                // Reads eight bytes of the layout's Guid, starting at a fixed offset, as an Int64
                // and formats it; device layout lines refer to layouts by a number derived the
                // same way.
                string layoutId = BitConverter.ToInt64(layout.ID.ToByteArray(), OF.IQ(5638)).ToString(MF.IQ(35471));
                // Layouts whose Dimensions equal neither of the two compared values get no layout
                // line.
                if (layout.Dimensions == OF.IQ(5642))
                {
                    this.WriteLayout(MF.IQ(35476), layoutId, writer);
                }

                if (layout.Dimensions == OF.IQ(5646))
                {
                    this.WriteLayout(MF.IQ(35481), layoutId, writer);
                }
            }

            foreach (ISystemDevice device in this.systemModel.Devices)
            {
                // A fixed-length slice of the Guid's text form serves as the device key and is the
                // first value of every line written for this device.
                string deviceId = device.ID.ToString().Substring(OF.IQ(5650), OF.IQ(5654));
                List<IBusInterface> dmxInputs = device.FindDmxInputs().ToList();
                int index;
                int startAddress;
                int busIndex;
                string busIndexText;
                string layoutIdText;
                LayoutElement element;
                // Devices with DMX inputs are handled entirely in this branch, and the continue
                // below keeps them out of the type-name path.
                if (dmxInputs.Count > OF.IQ(5658))
                {
                    this.WriteDmxDevice(device.Type.Manufacturer + MF.IQ(35486) + device.Type.Name, deviceId, writer);
                    for (index = OF.IQ(5662); index < dmxInputs.Count; index += OF.IQ(5670))
                    {
                        // An input with no bus connection gets no bus line, but its start address
                        // line is still written.
                        if (dmxInputs[index].BusConnection?.Bus != null)
                        {
                            busIndex = busses.IndexOf(dmxInputs[index].BusConnection?.Bus);
                            busIndexText = busIndex.ToString();
                            this.WriteDmxInputBus(deviceId, busIndexText, writer);
                        }

                        // The stored start address is shifted by a constant before it is written.
                        startAddress = dmxInputs[index].GetAttribute(DmxSlaveBusInterface.AttributeStartAddress).Value - OF.IQ(5666);
                        this.WriteDmxStartAddress(deviceId, startAddress.ToString(), writer);
                    }

                    // The break stops at the first layout that contains the device, so a device
                    // placed in several layouts is written with only that one placement.
                    foreach (Layout layout in this.layoutModel.Layouts)
                    {
                        layoutIdText = BitConverter.ToInt64(layout.ID.ToByteArray(), OF.IQ(5674)).ToString();
                        element = layout.GetElementByGuid(device.ID);
                        if (element != null)
                        {
                            this.WriteDeviceLayout(deviceId, layoutIdText, writer);
                            // InvariantCulture keeps a '.' as the decimal separator whatever the
                            // machine's locale is; rotations are passed in Z, Y, X order, matching
                            // WriteTransform's parameters.
                            this.WriteTransform(deviceId, element.PosX.ToString(CultureInfo.InvariantCulture), element.PosY.ToString(CultureInfo.InvariantCulture), element.PosZ.ToString(CultureInfo.InvariantCulture), element.ScaleX.ToString(CultureInfo.InvariantCulture), element.ScaleY.ToString(CultureInfo.InvariantCulture), element.ScaleZ.ToString(CultureInfo.InvariantCulture), element.RotZ.ToString(CultureInfo.InvariantCulture), element.RotY.ToString(CultureInfo.InvariantCulture), element.RotX.ToString(CultureInfo.InvariantCulture), writer);
                            break;
                        }
                    }

                    continue;
                }

                // Devices without DMX inputs are written only when their type has an entry in the
                // name map.
                if (this.deviceTypeNames.TryGetValue(device.Type, out string typeName))
                {
                    this.WriteDevice(typeName, deviceId, writer);
                    IBusInterface busInterface = device.FindSoleInterface(SymplBusInterface.Type);
                    if (busInterface != null)
                    {
                        IAttributeAccessor<Guid> uniqueId = busInterface.GetAttribute(SymplBusInterface.AttributeUniqueId);
                        if (uniqueId != null)
                        {
                            // An empty Guid produces no address line.
                            if (uniqueId.Value != Guid.Empty)
                            {
                                // Removes one character from the Guid text, keeps a fixed slice of
                                // the rest and upper-cases it to form the written address.
                                string uniqueIdText = uniqueId.Value.ToString().Replace(MF.IQ(35489), string.Empty).Substring(OF.IQ(5678), OF.IQ(5682)).ToUpper();
                                this.WriteDeviceAddress(deviceId, uniqueIdText, writer);
                            }
                        }
                    }

                    // A device that has both interfaces gets two address lines, the one from the
                    // unique ID first and then the MAC address.
                    busInterface = device.FindSoleInterface(EthernetBusInterface.Type);
                    if (busInterface != null)
                    {
                        IAttributeAccessor<PhysicalAddress> macAddress = busInterface.GetAttribute(EthernetBusInterface.AttributeMac);
                        if (macAddress != null)
                        {
                            if (macAddress.Value != null)
                            {
                                // PhysicalAddress.ToString gives the bytes as upper-case hex
                                // digits with no separators.
                                this.WriteDeviceAddress(deviceId, macAddress.Value.ToString(), writer);
                            }
                        }
                    }

                    List<IBusInterface> dmxOutputs = device.FindDmxOutputs().ToList();
                    // The output number written is the output's position in the list returned by
                    // FindDmxOutputs.
                    for (int outputIndex = OF.IQ(5686); outputIndex < dmxOutputs.Count; outputIndex += OF.IQ(5690))
                    {
                        IBus bus = dmxOutputs[outputIndex].BusConnection?.Bus;
                        // An unconnected output has a null bus, so IndexOf yields -1 and the
                        // output line carries -1 as its bus index.
                        int outputBusIndex = busses.IndexOf(bus);
                        string outputBusIndexText = outputBusIndex.ToString();
                        this.WriteOutputBus(deviceId, outputIndex.ToString(), outputBusIndexText, writer);
                        // Channel count and Epix lines need a connected bus, so unconnected
                        // outputs get only the bus line.
                        if (bus != null)
                        {
                            this.WriteOutputChannels(deviceId, outputIndex.ToString(), bus.GetAttributeValue(DmxBus.AttributeChannels).ToString(), writer);
                            this.WriteOutputEpix(deviceId, outputIndex.ToString(), bus.GetAttribute(DmxBus.AttributeIsEpix).Value, writer);
                        }
                    }
                }
                else
                {
                    // Logged at debug level only, so an unsupported device drops out of the export
                    // without any error.
                    this.log.Debug(MF.IQ(35492) + device.Type.Name);
                }
            }

            // Written once, after all layout and device lines.
            this.WriteFooter(writer);
        }

        private void WriteDevice(string typeName, string deviceId, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(35545), typeName, deviceId);
        }

        private void WriteDeviceAddress(string deviceId, string address, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(35961), deviceId, address);
        }

        private void WriteDmxDevice(string name, string deviceId, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(36479), name, deviceId);
        }

        private void WriteDmxInputBus(string deviceId, string busIndex, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(36893), deviceId, busIndex);
        }

        private void WriteDmxStartAddress(string deviceId, string startAddress, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(37477), deviceId, startAddress);
        }

        private void WriteDeviceLayout(string deviceId, string layoutId, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(38069), deviceId, layoutId);
        }

        private void WriteOutputBus(string deviceId, string outputIndex, string busIndex, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(38659), deviceId, outputIndex, busIndex);
        }

        private void WriteOutputChannels(string deviceId, string outputIndex, string channels, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(39255), deviceId, outputIndex, channels);
        }

        private void WriteOutputEpix(string deviceId, string outputIndex, bool isEpix, StreamWriter writer)
        {
            // The bus's Epix flag picks one of two fixed line formats, so each connected output
            // gets exactly one of them.
            if (isEpix)
            {
                writer.WriteLine(MF.IQ(39857), deviceId, outputIndex);
            }
            else
            {
                writer.WriteLine(MF.IQ(40351), deviceId, outputIndex);
            }
        }

        /// <summary>
        /// The values arrive already formatted as text, and their order here sets their order in
        /// the written line.
        /// </summary>
        private void WriteTransform(string deviceId, string posX, string posY, string posZ, string scaleX, string scaleY, string scaleZ, string rotZ, string rotY, string rotX, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(40847), deviceId, posX, posY, posZ, scaleX, scaleY, scaleZ, rotZ, rotY, rotX);
        }

        private void WriteLayout(string dimensions, string layoutId, StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(41829), dimensions, layoutId);
        }

        private void WriteFooter(StreamWriter writer)
        {
            writer.WriteLine(MF.IQ(42239));
            writer.WriteLine(MF.IQ(42340));
            writer.WriteLine(MF.IQ(42441));
        }
    }
}
