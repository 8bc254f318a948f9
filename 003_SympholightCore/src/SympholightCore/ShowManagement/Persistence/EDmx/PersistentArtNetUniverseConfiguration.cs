using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.EDmx
{
    /// <summary>
    /// A persistent ArtNet to Universe mapping.
    /// </summary>
    [Serializable]
    public sealed class PersistentArtNetUniverseConfiguration
    {
        /// <summary>
        /// Gets or sets the ArtNet universe.
        /// </summary>
        [XmlAttribute]
        public int ArtNetUniverse;

        /// <summary>
        /// Gets or sets the universe identifier.
        /// </summary>
        [XmlAttribute]
        public Guid UniverseId;

        /// <summary>
        /// Gets or sets the destination IP address in dotted decimal format.
        /// </summary>
        [XmlAttribute]
        public string Destination;

        /// <summary>
        /// Gets or sets a value indicating whether to use Net3 credit based stream control.
        /// </summary>
        [XmlAttribute]
        public bool UseCredit;
    }
}
