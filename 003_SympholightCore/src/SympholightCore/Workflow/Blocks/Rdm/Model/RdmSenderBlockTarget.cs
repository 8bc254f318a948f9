/*
 * Scope of an RDM sender block: all controllers, selected controller ports or a single port.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public enum RdmSenderBlockTarget
    {
        [Description("All Controllers")]
        AllControllers,

        [Description("Controller Ports")]
        ControllerPorts,

        [Description("Single Port")]
        SinglePort
    }
}
