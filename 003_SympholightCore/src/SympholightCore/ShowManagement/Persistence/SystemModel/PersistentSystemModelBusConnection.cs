/*
 * Holds one bus connection's ID, type, attributes and bus roles as public fields that
 * XmlSerializer writes to and reads from XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.SystemModel
{
    [Serializable]
    public sealed class PersistentSystemModelBusConnection
    {
        [XmlAttribute]
        public Guid ID;
        [XmlAttribute]
        public string Type;
        /// <summary>
        /// Written as an Attributes element with one Attribute child per entry.
        /// </summary>
        [XmlArray("Attributes")]
        [XmlArrayItem("Attribute")]
        public List<PersistentSystemModelAttribute> Attributes;
        [XmlArray("BusRoles")]
        [XmlArrayItem("Role")]
        public List<PersistentSystemModelBusRole> BusRoles;
    }
}
