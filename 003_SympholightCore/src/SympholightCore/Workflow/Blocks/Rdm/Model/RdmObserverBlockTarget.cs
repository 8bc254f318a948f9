/*
 * Scope of an RDM observer block: any device, a single device or a layout group.
 */
using System;
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public enum RdmObserverBlockTarget
    {
        [Description("Any")]
        Any,

        [Description("Single Device")]
        SingleDevice,

        [Description("Layout Group")]
        LayoutGroup
    }
}
