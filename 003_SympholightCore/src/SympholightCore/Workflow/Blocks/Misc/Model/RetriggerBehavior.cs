/*
 * Responses to a retrigger: restart, restart the last trigger, run once more after the end, or
 * ignore it. Description attributes supply the display text.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum RetriggerBehavior
    {
        [Description("Restart From Begin")]
        Restart,

        [Description("Restart Last Trigger")]
        RestartLastTrigger,

        [Description("Restart Once After End")]
        LoopOnce,

        [Description("Ignore Trigger")]
        Ignore
    }
}
