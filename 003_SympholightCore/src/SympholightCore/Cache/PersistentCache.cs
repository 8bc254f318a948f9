using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SympholightCore.Cache
{
    /// <summary>
    /// The wrapping class for a stored instance of a cache.
    /// </summary>
    [System.Serializable]
    [XmlRoot("PersistentCache")]
    [System.Xml.Serialization.XmlInclude(typeof(SympholightCore.Cache.ValueBlock.ValueBlockPersistentCacheInstance))]
    public sealed class PersistentCache
    {
        /// <summary>
        /// Specifies the version of the cache file format.
        /// </summary>
        [XmlAttribute("Version")]
        public int Version = 0;

        /// <summary>
        /// Instances of the cache. This reference should only be non-null if the particular
        /// cache type cannot store all its information in a single instance of a PersistentCacheInstance-derived
        /// object.
        /// </summary>
        [XmlArray("CacheInstances")]
        [XmlArrayItem("CacheInstance")]
        public List<PersistentCacheInstance> CacheInstances;

        /// <summary>
        /// Initializes the cache instance with no data.
        /// </summary>
        public PersistentCache()
        {
        }

        /// <summary>
        /// CheckCharacters is off so characters invalid in XML 1.0 do not abort loading.
        /// </summary>
        public static PersistentCache FromXml(Stream xmlStream)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentCache));

            var stream = xmlStream;
            var settings = new XmlReaderSettings { CheckCharacters = false };

            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                return ((PersistentCache)(serializer.Deserialize(reader)));
            }
        }

        /// <summary>
        /// Unknown XML picked up while loading is dropped so it is not written back.
        /// </summary>
        public void SaveToXml(Stream xmlStream)
        {
            // just to be safe, make sure there is no junk persisting
            if (CacheInstances != null)
            {
                for (int i = 0; i < CacheInstances.Count; i++)
                {
                    CacheInstances[i].UnknownAttributes = null;
                    CacheInstances[i].UnknownElements = null;
                }
            }

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentCache));
            serializer.Serialize(xmlStream, this);
        }
    }

    /// <summary>
    /// The base class for a stored instance of a cache.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SympholightCore.Cache.DeviceAccessBlock.DeviceAccessBlockPersistentCacheInstance))]
    [System.Xml.Serialization.XmlInclude(typeof(SympholightCore.Cache.ValueBlock.ValueBlockPersistentCacheInstance))]
    public abstract class PersistentCacheInstance
    {
        /// <summary>
        /// Collects attributes and elements not mapped to members when reading, so unknown content
        /// does not fail deserialization.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] UnknownAttributes = null;

        [XmlAnyElement]
        public XmlElement[] UnknownElements = null;

        [XmlAttribute]
        public int Version;

        protected PersistentCacheInstance()
        {
        }
    }
}
