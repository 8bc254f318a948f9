/*
 * Persists one wire as four Guid attributes: its own ID and the Guids named Chain, Source and
 * Target.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.WireModel
{
    [Serializable()]
    public sealed class PersistentWire
    {
        [XmlAttribute]
        public Guid ID;
        [XmlAttribute]
        public Guid Chain;
        [XmlAttribute]
        public Guid Source;
        [XmlAttribute]
        public Guid Target;
    }
}
