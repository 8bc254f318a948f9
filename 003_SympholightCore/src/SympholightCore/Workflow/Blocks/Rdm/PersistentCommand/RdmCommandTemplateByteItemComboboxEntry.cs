using System;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines a <see cref="byte"/> choice of a
    /// combobox item.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateByteItemComboboxEntry : RdmCommandTemplateItemComboboxEntry<byte>
    {
    }
}
