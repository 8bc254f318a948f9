using System;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines a <see cref="string"/> combobox item.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemStringCombobox : RdmCommandTemplateItemCombobox<string>
    {
        public RdmCommandTemplateItemStringCombobox()
        {
        }

        public RdmCommandTemplateItemStringCombobox(string displayName, string description)
            : base(displayName, description)
        {
        }
    }
}
