using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.RdmCommand;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It is the base of the combobox items: a value
    /// of type <typeparamref name="T"/> chosen from a list of entries.
    /// </summary>
    [Serializable]
    public abstract class RdmCommandTemplateItemCombobox<T> : IRdmCommandTemplateItemCombobox<T>
    {
        protected RdmCommandTemplateItemCombobox()
        {
            Occurrence = 1;
            Entries = new List<RdmCommandTemplateItemComboboxEntry<T>>();
        }

        protected RdmCommandTemplateItemCombobox(string displayName, string description)
            : this()
        {
            DisplayName = displayName;
            Description = description;
        }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public byte Occurrence { get; set; }

        [XmlAttribute]
        public T Default { get; set; }

        [XmlArrayItem("Entry")]
        [XmlArray]
        public List<RdmCommandTemplateItemComboboxEntry<T>> Entries;

        [XmlIgnore]
        public IReadOnlyList<IRdmCommandTemplateItemComboboxEntry> RdmEntries => Entries.Cast<IRdmCommandTemplateItemComboboxEntry>().ToList();

        public void AddCommandTemplateItemComboboxEntry(RdmCommandTemplateItemComboboxEntry<T> entry)
        {
            if (entry == null)
                throw new ArgumentNullException(nameof(entry));

            Entries.Add(entry);
        }
    }
}
