using System;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.RdmCommand;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines one choice of a combobox item.
    /// </summary>
    [Serializable]
    public class RdmCommandTemplateItemComboboxEntry<T> : IRdmCommandTemplateItemComboboxEntry<T>
    {
        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public T Value { get; set; }
    }
}
