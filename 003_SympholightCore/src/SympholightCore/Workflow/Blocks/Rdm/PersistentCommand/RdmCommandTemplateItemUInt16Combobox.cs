using System;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines a <see cref="ushort"/> combobox item.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemUInt16Combobox : RdmCommandTemplateItemCombobox<ushort>
    {
        public RdmCommandTemplateItemUInt16Combobox()
        {
        }

        public RdmCommandTemplateItemUInt16Combobox(string displayName, string description)
            : base(displayName, description)
        {
        }
    }
}
