using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.DistributedData
{
    /// <summary>
    /// The persistent model that contains all distributed data repositories.
    /// </summary>
    [Serializable]
    public sealed class PersistentDistributedDataStorage : PersistentModel
    {
        /// <summary>
        /// Gets or sets the list of distributed repositories.
        /// </summary>
        [XmlArrayItem("Repository")]
        [XmlArray]
        public List<PersistentDistributedRepository> Repositories;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentDistributedDataStorage"/> class.
        /// </summary>
        public PersistentDistributedDataStorage()
        {
        }

        /// <summary>
        /// Gets the description for this model.
        /// </summary>
        public override string ModelDescription
        {
            get
            {
                return "Distributed Data Storage";
            }
        }
    }
}
