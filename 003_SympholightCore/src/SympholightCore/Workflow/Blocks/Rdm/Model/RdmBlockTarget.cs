/*
 * Lists which devices an RdmBlock targets, each member with a Description display label.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public enum RdmBlockTarget
    {
        /// <summary>
        /// Any is zero, so it is the default value of an unset RdmBlockTarget.
        /// </summary>
        [Description("Any")]
        Any = 0,

        [Description("Single Device")]
        SingleDevice = 1,

        [Description("Layout Group")]
        LayoutGroup = 2
    }
}
