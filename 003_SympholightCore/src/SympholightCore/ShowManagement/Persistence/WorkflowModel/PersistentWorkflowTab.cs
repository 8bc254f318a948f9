/*
 * Holds a workflow tab's Guid and name as XML attributes; unlike the other persisted types in this
 * document, it is not sealed.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    [Serializable()]
    public class PersistentWorkflowTab
    {
        [XmlAttribute] public Guid Id;
        [XmlAttribute] public String Name;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        public PersistentWorkflowTab()
        {
        }
    }
}
