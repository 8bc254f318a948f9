using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum AverageCalculationMode
    {
        /// <summary>
        /// Averages over a time window or over a count of inputs.
        /// </summary>
        Time,

        [Description("Input Count")]
        InputCount,

        /// <summary>
        /// The name the average calculator block gives the time mode (its window is a constant
        /// number of seconds).
        /// </summary>
        DoubleConstant = Time
    }
}
