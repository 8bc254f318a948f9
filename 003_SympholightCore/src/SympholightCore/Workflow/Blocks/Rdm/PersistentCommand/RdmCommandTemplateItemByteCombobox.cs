using System;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines a <see cref="byte"/> combobox item.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemByteCombobox : RdmCommandTemplateItemCombobox<byte>
    {
        public RdmCommandTemplateItemByteCombobox()
        {
        }

        public RdmCommandTemplateItemByteCombobox(string displayName, string description)
            : base(displayName, description)
        {
        }
    }
}
