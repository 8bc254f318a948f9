using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Torverex.Content.Model;

namespace SympholightCore.ShowManagement.Persistence.ContentModel
{
    [Serializable]
    public sealed class PersistentContentObject
    {
        [XmlAttribute] public Guid ID;
        [XmlAttribute] public string Type;
        [XmlArrayItem("Property")] [XmlArray] public List<PersistentContentObjectProperty> Properties;
    }

    [Serializable]
    public sealed class
        PersistentContentObjectProperty : IPersistentContentObjectProperty
    {
        #region IPersistentContentObjectProperty Members

        [XmlAttribute] public string Name;

        [XmlAttribute] public string Value;

        [XmlArrayItem("Key")]
        [XmlArray]
        public List<string> Keys;

        [XmlArray]
        [XmlArrayItem("Value")]
        public List<string> Values;

        string IPersistentContentObjectProperty.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        string IPersistentContentObjectProperty.Value
        {
            get { return Value; }
            set { Value = value; }
        }

        List<string> IPersistentContentObjectProperty.Keys
        {
            get { return Keys; }
            set { Keys = value; }
        }

        List<string> IPersistentContentObjectProperty.Values
        {
            get { return Values; }
            set { Values = value; }
        }

        #endregion
    }
}
