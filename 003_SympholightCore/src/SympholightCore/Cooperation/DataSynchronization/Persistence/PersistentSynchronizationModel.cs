using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A collection of commands with the purpose of synchronising changes in data values.
    /// </summary>
#if !WPF_PROFILE
    [Serializable]
#endif // WPF_PROFILE! 
    public sealed class PersistentSynchronizationModel
    {
        /// <summary>
        /// The version of the serialisation format.
        /// </summary>
        [XmlAttribute()]
        public int Version;

        /// <summary>
        /// The details of the data synchronisation
        /// </summary>
        [XmlArray()]
        [XmlArrayItem(ElementName = "SynchronizationCommand")]
        public System.Collections.Generic.List<PersistentSynchronizationCommand> Commands;

        public PersistentSynchronizationModel() { }

        /// <summary>
        /// Load an object from XML
        /// </summary>
        /// <param name="xmlStream">The stream containing the serialized XML</param>
        /// <returns>The type</returns>
        public static PersistentSynchronizationModel FromXml(System.IO.Stream xmlStream)
        {
            System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentSynchronizationModel));
            using (XmlReader reader = XmlReader.Create(xmlStream, new XmlReaderSettings() { CheckCharacters = false }))
            {
                return (PersistentSynchronizationModel)deserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Stream the object as xml
        /// </summary>
        /// <param name="xmlStream">The stream to the XML's destination</param>
        public void SaveToXml(System.IO.Stream xmlStream)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PersistentSynchronizationModel));
            serializer.Serialize(xmlStream, this);
        }

        /// <summary>
        /// Estimate the model's memory consumption
        /// </summary>
        /// <returns>Estimated memory consumption in bytes</returns>
        public int GetSize()
        {
            int est = 0;
            foreach (var i in this.Commands)
            {
                est += i.GetSize();
            }
            return est + System.Runtime.InteropServices.Marshal.SizeOf(typeof(int));
        }
    }
}
