using System;
using System.Xml.Serialization;
using Torverex.Devices.Rdm.Enum;

namespace SympholightCore.ShowManagement.Persistence.RdmModel
{
    /// <summary>
    /// Represents a single persistent rdm parameter with priority setting.
    /// </summary>
    [Serializable]
    public sealed class PersistentRdmPrioritySetting
    {
        /// <summary>
        /// The identifier of the rdm parameter element.
        /// </summary>
        [XmlAttribute]
        public string RdmElementIdentifier;

        /// <summary>
        /// The priority of the parameter setting.
        /// </summary>
        [XmlAttribute("Priority")]
        public RdmParameterPriority Priority;
    }
}
