using System;
using System.Collections.Generic;
using Torverex.Devices.Rdm.Enum;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.RdmModel
{
    /// <summary>
    /// Persistent class for one RDM device.
    /// </summary>
    [Serializable]
    public sealed class PersistentRdmDeviceElement
    {
        /// <summary>
        /// The device id of the RDM device to set.
        /// </summary>
        [XmlAttribute]
        public UInt32 DeviceId;

        /// <summary>
        /// The manufacturer id of the RDM device to set.
        /// </summary>
        [XmlAttribute]
        public UInt16 ManufacturerId;

        /// <summary>
        /// The subDevice index.
        /// </summary>
        [XmlAttribute]
        public UInt16 SubDeviceIndex;

        /// <summary>
        /// The list of parameter settings.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ParameterSetting")]
        public List<PersistentRdmPrioritySetting> ParameterSettings;
    }
}
