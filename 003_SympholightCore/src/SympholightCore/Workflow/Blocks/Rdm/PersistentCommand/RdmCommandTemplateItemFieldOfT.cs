using System;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.RdmCommand;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It is the base of the item fields: a value of
    /// type <typeparamref name="T"/> with its range and default.
    /// </summary>
    [Serializable]
    public abstract class RdmCommandTemplateItemField<T> : IRdmCommandTemplateItemField<T>
    {
        protected RdmCommandTemplateItemField()
        {
            Occurrence = 1;
        }

        protected RdmCommandTemplateItemField(string displayName, T min, T max, string description, T defaultValue, byte occurrence)
        {
            DisplayName = displayName;
            Min = min;
            Max = max;
            Description = description;
            Default = defaultValue;
            Occurrence = occurrence;
        }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public byte Occurrence { get; set; }

        [XmlAttribute]
        public T Min { get; set; }

        [XmlAttribute]
        public T Max { get; set; }

        [XmlAttribute]
        public T Default { get; set; }
    }
}
