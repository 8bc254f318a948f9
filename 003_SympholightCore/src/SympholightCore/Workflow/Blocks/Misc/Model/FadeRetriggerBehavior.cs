/*
 * How a running fade reacts to a new trigger: keep fading, pause or skip to the end.
 */
using System.ComponentModel;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum FadeRetriggerBehavior
    {
        [Description("Continue fading")]
        ContinueFading,

        [Description("Pause")]
        Pause,

        [Description("Skip forward to the end")]
        SkipToEnd
    }
}
