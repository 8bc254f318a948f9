using System.ComponentModel;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Describes the port set to use for triggering the fader
    /// </summary>
    public enum FadeTriggerPortSet
    {
        /// <summary>
        /// Chooses which input ports trigger the fader. SingleEvent cycles through up, pause, down
        /// and pause on each event.
        /// </summary>
        [Description("Bool data ports (true = fade)")]
        BoolDataPorts,

        [Description("Dedicated event ports")]
        DedicatedEvents,

        [Description("Single event (up, pause, down, pause)")]
        SingleEvent,

        /// <summary>
        /// All enables every port set at once.
        /// </summary>
        [Description("All ports")]
        All,
    }
}
