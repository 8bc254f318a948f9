/*
 * Persists a chain as three Guid attributes: its own ID, a layout Guid and the Guid of its start
 * wire.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.WireModel
{
    [Serializable()]
    public sealed class PersistentChain
    {
        [XmlAttribute]
        public Guid ID;
        [XmlAttribute]
        public Guid Layout;
        [XmlAttribute]
        public Guid StartWire;
    }
}
