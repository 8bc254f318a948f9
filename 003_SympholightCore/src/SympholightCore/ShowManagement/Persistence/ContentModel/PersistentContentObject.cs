/*
 * Defines the XML-serializable shape of a stored content object and its properties. An object has
 * an id, a type string and a list of named properties, each holding either a single value or lists
 * of keys and values. Lookups by name return the first match.
 */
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
        /// <summary>
        /// Serialized as a Properties element with one Property child per entry.
        /// </summary>
        [XmlArrayItem("Property")] [XmlArray] public List<PersistentContentObjectProperty> Properties;

        /// <summary>
        /// The property of that name, or null.
        /// </summary>
        public PersistentContentObjectProperty GetProperty(string name)
        {
            // Returns null when the list itself is null as well as when no name matches, and the
            // first exact match wins.
            return Properties?.Find(property => property.Name == name);
        }

        /// <summary>
        /// The property the descriptor stands for, or null.
        /// </summary>
        public PersistentContentObjectProperty GetProperty(ContentObjectPropertyDescriptor descriptor)
        {
            return GetProperty(descriptor.Identifier);
        }
    }

    [Serializable]
    public sealed class
        PersistentContentObjectProperty : IPersistentContentObjectProperty
    {
        #region IPersistentContentObjectProperty Members

        [XmlAttribute] public string Name;

        [XmlAttribute] public string Value;

        /// <summary>
        /// Keys and Values serialize as element lists with Key and Value children, beside the Name
        /// and Value attributes.
        /// </summary>
        [XmlArrayItem("Key")]
        [XmlArray]
        public List<string> Keys;

        [XmlArray]
        [XmlArrayItem("Value")]
        public List<string> Values;

        /// <summary>
        /// The interface members forward to the public fields, so the XML serializer and interface
        /// callers share the same storage.
        /// </summary>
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
