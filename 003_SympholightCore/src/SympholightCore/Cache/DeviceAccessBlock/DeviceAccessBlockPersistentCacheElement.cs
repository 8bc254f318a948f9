/*
 * XML form of one device access block entry: the Guid key as an attribute plus index-paired name
 * and value lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.Cache.DeviceAccessBlock
{
    [Serializable]
    public class DeviceAccessBlockPersistentCacheElement
    {
        [XmlAttribute]
        public Guid Key;

        public List<string> ValueNames;

        public List<string> Values;
    }
}
