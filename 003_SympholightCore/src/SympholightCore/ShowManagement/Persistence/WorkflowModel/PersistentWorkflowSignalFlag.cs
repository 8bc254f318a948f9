/*
 * Stores a workflow signal flag's Guid, name and color as XML attributes, and exposes them through
 * IPersistentWorkflowSignalFlag with explicit members that read and write the same public fields.
 */
using System;
using System.Xml.Serialization;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    [Serializable()]
    public sealed class PersistentWorkflowSignalFlag : IPersistentWorkflowSignalFlag
    {
        [XmlAttribute] public Guid Id;
        [XmlAttribute] public String Name;
        [XmlAttribute] public String Color;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object when
        /// reading.
        /// </summary>
        public PersistentWorkflowSignalFlag()
        {
        }

        /// <summary>
        /// Copies the three fields one by one; other must not be null, or the first read throws.
        /// </summary>
        public PersistentWorkflowSignalFlag(PersistentWorkflowSignalFlag other)
        {
            Id = other.Id;
            Name = other.Name;
            Color = other.Color;
        }

        #region Implementation of IPersistentWorkflowSignalFlag
        /// <summary>
        /// Explicit implementation avoids a clash between these interface properties and the public
        /// fields of the same names.
        /// </summary>
        Guid IPersistentWorkflowSignalFlag.Id { get { return Id; } set { Id = value; } }
        string IPersistentWorkflowSignalFlag.Name { get { return Name; } set { Name = value; } }
        string IPersistentWorkflowSignalFlag.Color { get { return Color; } set { Color = value; } }
        #endregion
    }
}
