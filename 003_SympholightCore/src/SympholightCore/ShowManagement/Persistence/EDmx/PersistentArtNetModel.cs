using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.EDmx
{
    /// <summary>
    /// The persistent model for al ArtNet universe settings.
    /// </summary>
    [Serializable]
    public sealed class PersistentArtNetModel : PersistentModel
    {
        /// <summary>
        /// Gets or sets the IP to Universe mapping.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("UniverseConfiguration")]
        public List<PersistentArtNetUniverseConfiguration> UniverseMappings;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentArtNetModel"/> class.
        /// </summary>
        public PersistentArtNetModel()
        {
        }

        /// <summary>
        /// Gets the description for this model.
        /// </summary>
        public override string ModelDescription
        {
            get
            {
                return "ArtNet Settings";
            }
        }
    }
}
