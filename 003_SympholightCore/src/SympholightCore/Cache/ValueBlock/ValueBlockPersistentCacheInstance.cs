/*
 * XML shape of the value block cache: a ValueBlocks array of ValueBlock items, read and written by
 * ValueBlockEditableCache.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.Cache.ValueBlock
{
    [Serializable]
    [XmlType("ValueBlockCache")]
    public class ValueBlockPersistentCacheInstance : PersistentCacheInstance
    {
        [XmlArrayItem("ValueBlock")]
        [XmlArray("ValueBlocks")]
        public List<ValueBlockPersistentCacheElement> PersistentCacheDataCacheElements;
    }
}
