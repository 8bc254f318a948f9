/*
 * XML form of one value block entry, with key, string value and type name written as attributes.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.Cache.ValueBlock
{
    [Serializable]
    public class ValueBlockPersistentCacheElement
    {
        [XmlAttribute]
        public Guid Key;

        [XmlAttribute]
        public string Value;

        [XmlAttribute]
        public string ValueType;
    }
}
