using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;
// ReSharper disable InconsistentNaming

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// Persistent form of the workflow input or output that is bound to a component, located in its parent workflow element.
    /// </summary>
    [Serializable]
    public class PersistentWorkflowPort : IPersistentWorkflowPort
    {
        /// <summary>
        /// A string that uniquely identifies the port on the parent workflow element.
        /// </summary>
        [XmlAttribute]
        public string Identifier;

        /// <summary>
        /// An optional UI display name for the port
        /// </summary>
        [XmlAttribute]
        public string DisplayName;

        /// <summary>
        /// Defines whether the component effect goes into or out of the workflow.
        /// </summary>
        [XmlAttribute]
        public PortDirection Direction;

        /// <summary>
        /// Whether the port handles binary signals, continuous parameters, events or bundles of effects.
        /// </summary>
        [XmlAttribute]
        public PortClass Type;

        /// <summary>
        /// Input ports may be in UpdateWhenChangedOnly mode (which only updates the current workflow when there is a change in the incoming data)
        /// or UpdateAlways mode (which causes the workflow to update even if the value has not changed!).
        /// It does nothing for outward connections.
        /// </summary>
        [XmlAttribute]
        public PortMode Mode;

        /// <summary>
        /// Specifies the type of the port's value when it is not one of the core types supported by the workflow.
        /// </summary>
        [XmlAttribute]
        public string ValueType;

        /// <summary>
        /// Attributes are additional port properties that are useful for components but not necessarily for general workflows. They are defined by key/value pairs, both represented as strings.
        /// </summary>
        [XmlArrayItem("Attribute")]
        [XmlArray]
        public List<PersistentWorkflowModelAttribute> Attributes;

        /// <summary>
        /// Signal Flags are globally unique identifiers that are expected to be defined for all components using a specific bundle of effects that is informally codified in their documentation. They are to add semantic clarity when using common shows, otherwise they are unnecessary.
        /// Using a binding ("auto bind") instead of explicitly matching by Signal Flag is usually a better option, but remains an option.
        /// Signal flags may also be included for output components.
        /// </summary>
        [XmlArrayItem("SignalFlag")]
        [XmlArray]
        public List<Guid> SignalFlags;

        /// <summary>
        /// Creates an empty port.
        /// </summary>
        public PersistentWorkflowPort()
        {
        }

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public PersistentWorkflowPort(PersistentWorkflowPort other)
        {
            // A null argument throws NullReferenceException here. The string and enum fields can
            // be shared as they are, since strings are immutable.
            Identifier = other.Identifier;
            DisplayName = other.DisplayName;
            Direction = other.Direction;
            Type = other.Type;
            Mode = other.Mode;
            ValueType = other.ValueType;
            // A null list in the source stays null in the copy rather than becoming empty.
            if (other.Attributes != null)
            {
                Attributes = new List<PersistentWorkflowModelAttribute>(other.Attributes.Count);
                for (int i = 0; i < other.Attributes.Count; i++)
                {
                    // Each attribute goes through its own copy constructor, so editing the copy's
                    // attributes does not change the source's.
                    Attributes.Add(new PersistentWorkflowModelAttribute(other.Attributes[i]));
                }
            }
            if (other.SignalFlags != null)
            {
                SignalFlags = new List<Guid>(other.SignalFlags.Count);
                for (int i = 0; i < other.SignalFlags.Count; i++)
                {
                    // Guid is a value type, so copying the elements is enough for a deep copy.
                    SignalFlags.Add(other.SignalFlags[i]);
                }
            }
        }

        /// <summary>
        /// The interface is implemented explicitly so the public fields stay the XML-serialized
        /// members while callers of the interface use these properties.
        /// </summary>
        string IPersistentWorkflowPort.Identifier
        {
            get => Identifier;
            set => Identifier = value;
        }

        string IPersistentWorkflowPort.DisplayName
        {
            get => DisplayName;
            set => DisplayName = value;
        }

        PortDirection IPersistentWorkflowPort.Direction
        {
            get => Direction;
            set => Direction = value;
        }

        PortClass IPersistentWorkflowPort.Type
        {
            get => Type;
            set => Type = value;
        }

        PortMode IPersistentWorkflowPort.Mode
        {
            get => Mode;
            set => Mode = value;
        }

        string IPersistentWorkflowPort.ValueType
        {
            get => ValueType;
            set => ValueType = value;
        }

        List<IPersistentWorkflowModelAttribute> IPersistentWorkflowPort.Attributes
        {
            // Each get builds a new list, so adding or removing items on the result does not
            // change this port; null stays null.
            get => Attributes?.Cast<IPersistentWorkflowModelAttribute>().ToList();
            // Only elements of type PersistentWorkflowModelAttribute are kept; other
            // implementations and null entries are silently dropped, and the stored list is a new
            // one.
            set => Attributes = value?.OfType<PersistentWorkflowModelAttribute>().ToList();
        }

        List<Guid> IPersistentWorkflowPort.SignalFlags
        {
            // Unlike Attributes, this hands out and stores the same list instance, so changes made
            // through either side are shared.
            get => SignalFlags;
            set => SignalFlags = value;
        }
    }
}
