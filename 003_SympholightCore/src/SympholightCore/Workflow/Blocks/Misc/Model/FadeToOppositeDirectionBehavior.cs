/*
 * How a fade reacts to a trigger in the opposite direction: pause, reverse or ignore it.
 */
using System.ComponentModel;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum FadeToOppositeDirectionBehavior
    {
        [Description("Pause current fade")]
        Pause,

        [Description("Switch to opposite direction")]
        SwitchDirection,

        [Description("Ignore trigger")]
        Ignore
    }
}
