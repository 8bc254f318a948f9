using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Torverex.Base.Utils;
using Torverex.Modbus.Configs;

namespace SympholightCore.Modbus
{
    /// <summary>
    /// Single value settings of a modbus device
    /// </summary>
    [Serializable]
    public class ModbusDeviceValueSetup
    {
        /// <summary>
        /// Backing field for ReadRefreshInterval; it only ever holds 0 or a value of 5 or more,
        /// because the setter clamps every assignment.
        /// </summary>
        private int _readRefreshInterval;


        /// <summary>
        /// Default ctor
        /// </summary>
        public ModbusDeviceValueSetup()
        {
            Identifier = string.Empty;
            Unit = string.Empty;
            // Goes through the setter, so the default follows the same 0-or-at-least-5 rule as any
            // other assignment.
            ReadRefreshInterval = 5;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="identifier">Identifier</param>
        /// <param name="unit">Unit</param>
        /// <param name="readRefreshInterval">ReadRefreshInterval</param>
        public ModbusDeviceValueSetup(string identifier, string unit, int readRefreshInterval)
        {
            Identifier = identifier;
            Unit = unit;
            ReadRefreshInterval = readRefreshInterval;
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        /// <param name="modbusValueSetup">ModbusValueSetup</param>
        public ModbusDeviceValueSetup(ModbusDeviceValueSetup modbusValueSetup)
        {
            Identifier = modbusValueSetup.Identifier;
            Unit = modbusValueSetup.Unit;
            ReadRefreshInterval = modbusValueSetup.ReadRefreshInterval;
        }

        /// <summary>
        /// Value Read refresh interval in seconds
        /// </summary>
        [XmlAttribute("ReadRefreshInterval")]
        public int ReadRefreshInterval
        {
            get
            {
                return _readRefreshInterval;
            }
            set
            {
                // Negative values become 0, and values from 1 to 4 become 5. For example, -3 is
                // stored as 0, 2 as 5, and 7 stays 7. A value of 0 is stored unchanged.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 0 && value < 5)
                {
                    value = 5;
                }
                _readRefreshInterval = value;
            }
        }

        /// <summary>
        /// Value Identifier
        /// </summary>
        [XmlAttribute("Identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// Value Unit
        /// </summary>
        [XmlIgnore]
        public string Unit { get; set; }
    }

    /// <summary>
    /// Backup Settings for a modbus device
    /// </summary>
    [Serializable]
    public class ModbusDeviceValueSetupList : List<ModbusDeviceValueSetup>, ISerializableData
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ModbusDeviceValueSetupList()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="serializedData">Base64 encoded serialized data</param>
        public ModbusDeviceValueSetupList(string serializedData)
        {
            Deserialize(serializedData);
        }

        /// <summary>
        /// Empty setup list
        /// </summary>
        public static readonly ModbusDeviceValueSetupList Empty = new ModbusDeviceValueSetupList();


        /// <summary>
        /// Sets the list identifiers and units according to the values of the given configuration
        /// </summary>
        /// <param name="deviceConfig">Device config</param>
        /// <returns>A value setup list based on the current configuration</returns>
        public static ModbusDeviceValueSetupList CreateInitialModbusValueSetupList(IDeviceConfig deviceConfig)
        {
            var list = new ModbusDeviceValueSetupList();
            // A null config or a null ValueConfigs yields an empty list instead of throwing.
            if (deviceConfig?.ValueConfigs == null)
            {
                return list;
            }
            var configs = deviceConfig?.ValueConfigs.Configs;
            foreach (var config in configs)
            {
                // Refresh times from the config pass through the setter clamp, so a configured 3
                // ends up as 5.
                list.Add(new ModbusDeviceValueSetup(config.Identifier, config.Unit, config.RefreshTimeInSeconds));
            }
            // Sorting by identifier gives a stable order. CompareTo throws on a null Identifier of
            // the first element compared.
            list.Sort((e1, e2) => e1.Identifier.CompareTo(e2.Identifier));
            return list;
        }


        /// <summary>
        /// Returns a string
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (ModbusDeviceValueSetup item in this)
            {
                sb.AppendLine(item.Identifier);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Serialize the object to a string in base64 format.
        /// </summary>
        /// <returns>Base64 encoded serialized data</returns>
        public string Serialize()
        {
            return SerializeInternal();
        }


        /// <summary>
        /// Sorts this list in place, so calling Serialize also reorders the caller's instance.
        /// </summary>
        private string SerializeInternal()
        {
            //sort the list by identifier just in general so that everything is ordered the same way in the backup file
            this.Sort((e1, e2) => e1.Identifier.CompareTo(e2.Identifier));

            StringWriter writer = new StringWriter();
            var serializer = new XmlSerializer(typeof(ModbusDeviceValueSetupList));
            serializer.Serialize(writer, this);
            // The XML text is UTF-8 encoded before the base64 step, and Deserialize reverses both
            // steps in the same order.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(writer.ToString()));
        }

        private void Deserialize(string serializedData)
        {
            // A null input becomes an empty base64 string, which decodes to an empty document; the
            // XmlSerializer then throws on the missing root.
            string decodedXml = Encoding.UTF8.GetString(Convert.FromBase64String(serializedData ?? string.Empty));
            StringReader reader = new StringReader(decodedXml);
            ModbusDeviceValueSetupList settings;
            var serializer = new XmlSerializer(typeof(ModbusDeviceValueSetupList));
            // The list is cleared before deserializing, so if deserialization throws, the instance
            // is left empty.
            Clear();
            // CheckCharacters is false, so XML text holding characters outside the allowed XML
            // ranges still loads.
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings() { CheckCharacters = false }))
            {
                settings = (ModbusDeviceValueSetupList)serializer.Deserialize(xmlReader);
            }

            //sort the list by identifier just in general so that everything is ordered the same way in the backup file
            settings.Sort((e1, e2) => e1.Identifier.CompareTo(e2.Identifier));

            foreach (var item in settings)
            {
                // Unit is XmlIgnore, so restored items always have a null Unit.
                Add(item);
            }
        }

    }
}
