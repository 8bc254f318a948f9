/*
 * Describes a Modbus device workflow block type and the per-value configuration it carries. The
 * static class builds the block type once, when the type is initialized. It has three fixed ports
 * (warning message, health report and an Execute event input) and two properties hidden from the
 * property grid. ModbusDeviceBlockValueSetup holds the read and write flags, the availability
 * flags, the refresh interval and the scaling choice for one device value, and raises
 * PropertyChanged only when a guarded value actually changes. ModbusDeviceBlockValueSetupList
 * stores those setups as Base64-encoded UTF-8 XML, always ordered by identifier, and can be built
 * from a device configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Torverex.Base.Utils;
using Torverex.Modbus.Configs;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Modbus.Model
{
    /// <summary>
    /// Holds the shared descriptors and the single IBlockType instance for the Modbus device block.
    /// </summary>
    public static class ModbusDeviceBlock
    {
        /// <summary>
        /// The identifier prefixes come from ModbusConstants, while the display-name prefixes are
        /// literal texts shown to the user.
        /// </summary>
        public static readonly string InputPortIdentifierPrefix = ModbusConstants.InputPortPrefix;
        public static readonly string OutputPortIdentifierPrefix = ModbusConstants.OutputPortPrefix;

        public static readonly string InputPortDisplayNamePrefix = "Value Read: ";
        public static readonly string OutputPortDisplayNamePrefix = "Value Write: ";

        /// <summary>
        /// Static initializers run in textual order, so these lengths are computed after the prefix
        /// fields above are set; moving them above those fields would read null and throw during
        /// type initialization.
        /// </summary>
        public static readonly int InputPortIdentifierPrefixLength = InputPortIdentifierPrefix.Length;
        public static readonly int OutputPortIdentifierPrefixLength = OutputPortIdentifierPrefix.Length;

        /// <summary>
        /// Internal event input port, one of the three fixed ports given to the block type in the
        /// static constructor.
        /// </summary>
        internal static readonly EventInPortDescriptor ExecutePort = new EventInPortDescriptor(
            ModbusConstants.ExecutePortIdentifier, "Execute", null);

        /// <summary>
        /// Its default value is the shared Empty list, and it is readable both at design time and
        /// at runtime.
        /// </summary>
        public static readonly SerializableBlockPropertyDescriptor<ModbusDeviceBlockValueSetupList> ModbusValueSetups = new
            SerializableBlockPropertyDescriptor<ModbusDeviceBlockValueSetupList>("ModbusValueSetupsBlockPropertyDescriptor",
                "Modbus Value Setups",
                ModbusDeviceBlockValueSetupList.Empty,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                "This is the register values definitions",
                null, BlockDataTypes.Empty);

        /// <summary>
        /// Design-time-only flag that defaults to false.
        /// </summary>
        public static BoolBlockPropertyDescriptor HasDefinedPorts = new BoolBlockPropertyDescriptor("HasDefinedPorts_Modbus", "Has Defined Ports",                false,
                                                                                       WorkflowPropertyAccess.DesignTimeOnly,
                                                                                       "This notes internal if the ports has been designed",
                                                                                       null, BlockDataTypes.Empty);

        public static readonly IBlockType Type;

        /// <summary>
        /// Both properties are hidden from the property grid before they are passed to BlockType,
        /// so the grid sees the attributes when the type is created.
        /// </summary>
        static ModbusDeviceBlock()
        {
            var ports = new IPortDescriptor[]
            {
                WarningMessageOutPort.Instance,
                HealthReportOutPort.Instance,
                ExecutePort
            };

            ModbusValueSetups.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            HasDefinedPorts.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            var blockProperties = new BlockPropertyDescriptor[] { ModbusValueSetups, HasDefinedPorts };

            // An empty array, so the block type offers no interchangeable inputs.
            var possibleInputs =
                new InterchangeableInputDescriptor[]
                {
                };
            Type = new BlockType("Modbus Device", "Modbus Device", false, ports, blockProperties, possibleInputs);
        }
    }


    /// <summary>
    /// One device value's block configuration; the guarded properties notify listeners, which lets
    /// an editor react to changes.
    /// </summary>
    [Serializable]
    public class ModbusDeviceBlockValueSetup : INotifyPropertyChanged
    {
        private bool _isInputActive;
        private bool _isOutputActive;
        private int _readRefreshInterval;
        private bool _useScaledValue;

        /// <summary>
        /// XmlSerializer creates each list entry through this parameterless constructor.
        /// </summary>
        public ModbusDeviceBlockValueSetup()
        {
            IsInputActive = false;
            IsOutputActive = false;

            IsInputAvailable = false;
            IsOutputAvailable = false;

            Identifier = string.Empty;
            // 180 passes the interval clamp unchanged.
            ReadRefreshInterval = 180;
            _useScaledValue = false;
        }

        /// <summary>
        /// Values go through the property setters, so readRefreshInterval is clamped here as well.
        /// </summary>
        public ModbusDeviceBlockValueSetup(string identifier, string unit, string scaledUnit, bool isInputActive, bool isOutputActive, bool isInputAvailable, bool isOutputAvailable, int readRefreshInterval,
            bool useScaledValue)
        {
            IsInputActive = isInputActive;
            IsOutputActive = isOutputActive;

            IsInputAvailable = isInputAvailable;
            IsOutputAvailable = isOutputAvailable;

            Identifier = identifier;
            ReadRefreshInterval = readRefreshInterval;
            UseScaledValue = useScaledValue;
        }

        /// <summary>
        /// Copies the value fields of another setup; PropertyChanged subscribers of the source are
        /// not carried over.
        /// </summary>
        public ModbusDeviceBlockValueSetup(ModbusDeviceBlockValueSetup modbusDeviceBlockValueSetup)
        {
            Identifier = modbusDeviceBlockValueSetup.Identifier;
            IsInputActive = modbusDeviceBlockValueSetup.IsInputActive;
            IsOutputActive = modbusDeviceBlockValueSetup.IsOutputActive;
            IsInputAvailable = modbusDeviceBlockValueSetup.IsInputAvailable;
            IsOutputAvailable = modbusDeviceBlockValueSetup.IsOutputAvailable;
            ReadRefreshInterval = modbusDeviceBlockValueSetup.ReadRefreshInterval;
            UseScaledValue = modbusDeviceBlockValueSetup.UseScaledValue;
        }

        [XmlAttribute("UseScaledValue")]
        public bool UseScaledValue
        {
            get => _useScaledValue;
            set
            {
                // Assigning the current value again raises no event.
                if (_useScaledValue == value)
                {
                    return;
                }

                _useScaledValue = value;
                OnPropertyChanged("UseScaledValue");
            }
        }

        [XmlAttribute("IsInputActive")]
        public bool IsInputActive
        {
            get => _isInputActive;
            set
            {
                if (_isInputActive == value)
                {
                    return;
                }

                _isInputActive = value;
                OnPropertyChanged("IsInputActive");
            }
        }

        [XmlAttribute("IsOutputActive")]
        public bool IsOutputActive
        {
            get => _isOutputActive;
            set
            {
                if (_isOutputActive == value)
                {
                    return;
                }

                _isOutputActive = value;
                OnPropertyChanged("IsOutputActive");
            }
        }

        /// <summary>
        /// Excluded from XML, so a deserialized setup always has the 180 set by the parameterless
        /// constructor, whatever value was serialized.
        /// </summary>
        [XmlIgnore]
        public int ReadRefreshInterval
        {
            get => _readRefreshInterval;
            set
            {
                // Clamping: -3 becomes 0, 2 becomes 5, and 0 or 180 stay as they are.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 0 && value < 5)
                {
                    value = 5;
                }

                // The comparison runs after clamping, so setting 3 when the value is already 5
                // raises nothing.
                if (_readRefreshInterval == value)
                {
                    return;
                }

                _readRefreshInterval = value;
                OnPropertyChanged("ReadRefreshInterval");
            }
        }

        /// <summary>
        /// These three are plain auto-properties and raise no PropertyChanged.
        /// </summary>
        [XmlAttribute("IsInputAvailable")]
        public bool IsInputAvailable { get; set; }

        [XmlAttribute("IsOutputAvailable")]
        public bool IsOutputAvailable { get; set; }

        [XmlAttribute("Identifier")]
        public string Identifier { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes this a no-op when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// List of value setups that also acts as ISerializableData, so the property descriptor can
    /// store it as a string.
    /// </summary>
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ModbusDeviceBlockValueSetupList : List<ModbusDeviceBlockValueSetup>, ISerializableData
    {
        public ModbusDeviceBlockValueSetupList()
        {
        }

        /// <summary>
        /// Restores the list from a string produced by Serialize.
        /// </summary>
        public ModbusDeviceBlockValueSetupList(string serializedData)
        {
            DeserializeData(serializedData);
        }

        /// <summary>
        /// A single instance shared as the property's default value.
        /// </summary>
        public static readonly ModbusDeviceBlockValueSetupList Empty = new ModbusDeviceBlockValueSetupList();

        public override string ToString()
        {
            return "Register Value Configurations";
        }

        public string Serialize()
        {
            return SerializeData();
        }

        /// <summary>
        /// Builds one setup for each value config of the device, then sorts them by identifier.
        /// </summary>
        internal static ModbusDeviceBlockValueSetupList FromDeviceConfig(IDeviceConfig deviceConfig)
        {
            var valueConfigs = new ModbusDeviceBlockValueSetupList();

            // A null config or null ValueConfigs gives an empty list instead of throwing.
            if (deviceConfig?.ValueConfigs is null)
            {
                return valueConfigs;
            }

            foreach (var valueConfig in deviceConfig.ValueConfigs.Configs)
            {
                // The writable flag fills both isInputActive and isInputAvailable, and the
                // readable flag fills both output flags, so active and available start out equal.
                valueConfigs.Add(new ModbusDeviceBlockValueSetup(valueConfig.Identifier,
                                                                 valueConfig.Unit,
                                                                 valueConfig.ScaledUnit,
                                                                 valueConfig.IsWritable,
                                                                 valueConfig.IsReadable,
                                                                 valueConfig.IsWritable,
                                                                 valueConfig.IsReadable,
                                                                 valueConfig.RefreshTimeInSeconds,
                                                                 valueConfig.HasScaledValue));
            }

            // Ordinal comparison sorts by code point, so "B" comes before "a".
            valueConfigs.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));

            return valueConfigs;
        }

        /// <summary>
        /// Linear scan that returns the first setup whose Identifier is an exact, case-sensitive
        /// match, or null if none matches.
        /// </summary>
        public ModbusDeviceBlockValueSetup GetByIdentifier(string identifier)
        {
            foreach (var setup in this)
            {
                if (setup.Identifier == identifier)
                {
                    return setup;
                }
            }

            return null;
        }

        private string SerializeData()
        {
            // Sorts this instance in place, so calling Serialize also reorders the caller's list.
            Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));

            var writer = new StringWriter();
            var serializer = new XmlSerializer(typeof(ModbusDeviceBlockValueSetupList));
            serializer.Serialize(writer, this);

            // Encodes the XML text as UTF-8 and then as Base64, which DeserializeData reverses.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(writer.ToString()));
        }

        private void DeserializeData(string data)
        {
            // A null argument is treated as an empty string before Base64 decoding.
            string serializedString = Encoding.UTF8.GetString(Convert.FromBase64String(data ?? string.Empty));

            var reader = new StringReader(serializedString);
            var serializer = new XmlSerializer(typeof(ModbusDeviceBlockValueSetupList));

            // The list is cleared before deserializing, so if the XML fails to parse the list is
            // left empty.
            Clear();
            ModbusDeviceBlockValueSetupList blockValueSetupList;
            // CheckCharacters is false, so characters that are invalid in XML do not stop the
            // reader.
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { CheckCharacters = false }))
            {
                blockValueSetupList = (ModbusDeviceBlockValueSetupList)serializer.Deserialize(xmlReader);
            }

            // Sorted the same way as in SerializeData, so the order matches regardless of the
            // stored order.
            blockValueSetupList.Sort((x, y) => string.Compare(x.Identifier, y.Identifier, StringComparison.Ordinal));

            foreach (var setup in blockValueSetupList)
            {
                Add(setup);
            }
        }
    }
}
