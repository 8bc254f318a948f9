/*
 * Switch-case outputs: none, bool, event or both. Every member except None has a Description text.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Data
{
    public enum SwitchCaseOutputTypes
    {
        None,

        [Description("Bool Out")]
        BoolOut,

        [Description("Event Out")]
        EventOut,

        [Description("Event & Bool Out")]
        Both
    }
}
