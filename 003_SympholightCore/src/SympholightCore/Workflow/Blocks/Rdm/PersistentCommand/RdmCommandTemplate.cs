using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.RdmCommand;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// Represents the default <see cref="IRdmCommandTemplate"/> implementation: a command of a
    /// library, stored with it in XML.
    /// </summary>
    [Serializable]
    public class RdmCommandTemplate : IRdmCommandTemplate
    {
        public RdmCommandTemplate()
        {
            Items = new List<object>();
        }

        [XmlAttribute]
        public int Version { get; set; }

        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public ushort Pid { get; set; }

        [XmlAttribute]
        public RdmCommandClass CommandClass { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        /// <summary>
        /// The items of the parameter data, in the order they are sent.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ByteField", typeof(RdmCommandTemplateItemByteField))]
        [XmlArrayItem("SByteField", typeof(RdmCommandTemplateItemSByteField))]
        [XmlArrayItem("Int16Field", typeof(RdmCommandTemplateItemInt16Field))]
        [XmlArrayItem("UInt16Field", typeof(RdmCommandTemplateItemUInt16Field))]
        [XmlArrayItem("Int32Field", typeof(RdmCommandTemplateItemInt32Field))]
        [XmlArrayItem("UInt32Field", typeof(RdmCommandTemplateItemUInt32Field))]
        [XmlArrayItem("StringField", typeof(RdmCommandTemplateItemStringField))]
        [XmlArrayItem("BoolField", typeof(RdmCommandTemplateItemBoolField))]
        [XmlArrayItem("DateTimeField", typeof(RdmCommandTemplateItemDateTimeField))]
        [XmlArrayItem("Bitfield", typeof(RdmCommandTemplateItemBitfield))]
        [XmlArrayItem("ByteCombobox", typeof(RdmCommandTemplateItemByteCombobox))]
        [XmlArrayItem("UInt16Combobox", typeof(RdmCommandTemplateItemUInt16Combobox))]
        [XmlArrayItem("StringCombobox", typeof(RdmCommandTemplateItemStringCombobox))]
        public List<object> Items;

        [XmlIgnore]
        public IReadOnlyList<IRdmCommandTemplateItem> RdmItems => Items.Cast<IRdmCommandTemplateItem>().ToList();

        public void AddCommandTemplateItem(IRdmCommandTemplateItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            Items.Add(item);
        }
    }
}
