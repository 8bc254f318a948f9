/*
 * Carries a show's scripts in serialized form. Data holds the older zipped archive, Scripts holds
 * one entry per script, and ScriptAssembly holds the zipped compiled assembly, both as Base64
 * strings. ModelDescription returns the fixed key ScriptModel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.ScriptModel
{
    /// <summary>
    /// A persistent representation of a script collection.
    /// </summary>
    [Serializable]
    public sealed class PersistentScriptModel : PersistentModel
    {
        /// <summary>
        /// The zipped script data of version 1 as a Base64 encoded string.
        /// The archive holds the entry ScriptModel.xml, one "guid.cs" entry per script
        /// and the compiled script assembly.
        /// </summary>
        public string Data;

        /// <summary>
        /// The scripts of the model.
        /// </summary>
        [XmlArrayItem("Scripts")]
        [XmlArray]
        public List<PersistentScriptModelScript> Scripts;

        /// <summary>
        /// The compiled script assembly as a byte array in a Base64 encoded string.
        /// </summary>  
        public string ScriptAssembly;

        /// <inheritdoc/>
        public override string ModelDescription
        {
            get
            {
                return "ScriptModel";
            }
        }
    }

    /// <summary>
    /// One script entry: Name, ID and Code are all written as XML attributes, so Code carries its
    /// whole Base64 text inside an attribute.
    /// </summary>
    [Serializable]
    public class PersistentScriptModelScript
    {
        [XmlAttribute] public string Name;

        [XmlAttribute] public Guid ID;

        /// <summary>
        /// The version 1 updater fills this with Base64 of a zip that holds a single &lt;ID&gt;.cs
        /// entry.
        /// </summary>
        [XmlAttribute] public string Code;

        /// <summary>
        ///     Instantiate a new instance of this class.
        /// </summary>
        public PersistentScriptModelScript()
        {
        }
    }
}
