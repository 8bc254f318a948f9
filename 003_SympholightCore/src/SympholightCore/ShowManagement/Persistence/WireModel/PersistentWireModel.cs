/*
 * Bundles chains and wires for XML storage; a wire refers to its chain by Guid rather than being
 * nested inside it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.WireModel
{
    [Serializable()]
    public sealed class PersistentWireModel : PersistentModel
    {
        public override string ModelDescription => "Wire Model";

        /// <summary>
        /// Each chain is written as an element named Chains inside a wrapper also named Chains.
        /// </summary>
        [XmlArray, XmlArrayItem("Chains")]
        public List<PersistentChain> Chains;

        /// <summary>
        /// Likewise, each wire is a Wires element inside a Wires wrapper.
        /// </summary>
        [XmlArray, XmlArrayItem("Wires")]
        public List<PersistentWire> Wires;
    }
}
