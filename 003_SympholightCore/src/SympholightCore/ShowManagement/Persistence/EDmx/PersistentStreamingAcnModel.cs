using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.EDmx
{
    /// <summary>
    /// The persistent model for all StreamingAcn universe settings.
    /// </summary>
    [Serializable]
    public sealed class PersistentStreamingAcnModel : PersistentModel
    {
        /// <summary>
        /// Gets or sets the IP to Universe mapping.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("UniverseConfiguration")]
        public List<PersistentStreamingAcnUniverseConfiguration> UniverseMappings;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentStreamingAcnModel"/> class.
        /// </summary>
        public PersistentStreamingAcnModel()
        {
        }

        /// <summary>
        /// Gets the description for this model.
        /// </summary>
        public override string ModelDescription
        {
            get
            {
                return "StreamingAcn Settings";
            }
        }
    }
}
