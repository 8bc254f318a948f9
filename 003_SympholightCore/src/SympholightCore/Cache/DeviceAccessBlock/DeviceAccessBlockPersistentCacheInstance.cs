/*
 * XML shape of the device access block cache: a DeviceAccessBlocks array of DeviceAccessBlock
 * items, read and written by the editable cache.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.Cache.DeviceAccessBlock
{
    [Serializable]
    [XmlType("DeviceAccessBlockCache")]
    public class DeviceAccessBlockPersistentCacheInstance : PersistentCacheInstance
    {
        [XmlArrayItem("DeviceAccessBlock")]
        [XmlArray("DeviceAccessBlocks")]
        public List<DeviceAccessBlockPersistentCacheElement> PersistentCacheDataCacheElements;
    }
}
