/*
 * Holds one workflow property for XML storage: an identifier, display name, value and value type
 * as attributes, plus three string lists written as wrapped elements. The copy constructor builds
 * new lists, so the copy and the source do not share list instances. The explicit interface
 * members read and write the same public fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    [System.Serializable]
    public sealed class PersistentWorkflowProperty : IPersistentWorkflowProperty
    {
        [XmlAttribute]
        public string Identifier;

        [XmlAttribute]
        public string DisplayName;

        [XmlAttribute]
        public string Value;

        [XmlAttribute]
        public string ValueType;

        [XmlArrayItem("Key")]
        [XmlArray("Keys")]
        public List<string> Keys;

        [XmlArrayItem("Value")]
        [XmlArray("Values")]
        public List<string> Values;

        /// <summary>
        /// Both the wrapper element and each item element are named ValueTypes.
        /// </summary>
        [XmlArrayItem("ValueTypes")]
        [XmlArray("ValueTypes")]
        public List<string> ValueTypes;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public PersistentWorkflowProperty()
        {
        }

        /// <summary>
        /// Copies the strings directly and each list element by element. A null or empty list in
        /// the source leaves the matching list null in the copy, so an empty list does not survive
        /// copying. Passing a null source throws a NullReferenceException on the first field read.
        /// </summary>
        public PersistentWorkflowProperty(PersistentWorkflowProperty other)
        {
            Identifier = other.Identifier;
            DisplayName = other.DisplayName;
            Value = other.Value;
            ValueType = other.ValueType;

            if (other.Keys != null && other.Keys.Count > 0)
            {
                Keys = new List<string>(other.Keys.Count);

                for (int i = 0; i < other.Keys.Count; ++i)
                    Keys.Add(other.Keys[i]);
            }

            if (other.Values != null && other.Values.Count > 0)
            {
                Values = new List<string>(other.Values.Count);
                for (int i = 0; i < other.Values.Count; ++i)
                    Values.Add(other.Values[i]);
            }

            if (other.ValueTypes != null && other.ValueTypes.Count > 0)
            {
                ValueTypes = new List<string>(other.ValueTypes.Count);
                for (int i = 0; i < other.ValueTypes.Count; ++i)
                    ValueTypes.Add(other.ValueTypes[i]);
            }
        }

        #region IPersistentWorkflowProperty Members (explicit)

        /// <summary>
        /// Each interface member passes straight through to the public field of the same name, with
        /// no checks or conversion.
        /// </summary>
        string IPersistentWorkflowProperty.Identifier
        {
            get => Identifier;
            set => Identifier = value;
        }

        string IPersistentWorkflowProperty.DisplayName
        {
            get => DisplayName;
            set => DisplayName = value;
        }

        string IPersistentWorkflowProperty.Value
        {
            get => Value;
            set => Value = value;
        }

        string IPersistentWorkflowProperty.ValueType
        {
            get => ValueType;
            set => ValueType = value;
        }

        List<string> IPersistentWorkflowProperty.Keys
        {
            get => Keys;
            set => Keys = value;
        }

        List<string> IPersistentWorkflowProperty.Values
        {
            get => Values;
            set => Values = value;
        }

        List<string> IPersistentWorkflowProperty.ValueTypes
        {
            get => ValueTypes;
            set => ValueTypes = value;
        }

        #endregion
    }
}
