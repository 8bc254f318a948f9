/*
 * Byte-backed DALI fade time with values 0 to 15. Each member has a Description in seconds, and 0
 * means no fade.
 */
using System.ComponentModel;


namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    /// <summary>
    /// Describes the fade time of a DALI Style target value change
    /// </summary>
    public enum DaliFadeTime : byte
    {
        [Description("0 s")]
        FadeTime0 = 0,

        /// <summary>
        /// From here on, each value multiplies the time by about √2, so it doubles every two
        /// values: 1 s at 2, 2 s at 4, 4 s at 6.
        /// </summary>
        [Description("0.7 s")]
        FadeTime0P7 = 1,

        [Description("1 s")]
        FadeTime1 = 2,

        [Description("1.4 s")]
        FadeTime1P4 = 3,

        [Description("2 s")]
        FadeTime2 = 4,

        [Description("2.8 s")]
        FadeTime2P8 = 5,

        [Description("4 s")]
        FadeTime4 = 6,

        [Description("5.7 s")]
        FadeTime5P7 = 7,

        [Description("8 s")]
        FadeTime8 = 8,

        [Description("11.3 s")]
        FadeTime11P3 = 9,

        [Description("16 s")]
        FadeTime16 = 10,

        [Description("22.6 s")]
        FadeTime22P6 = 11,

        [Description("32 s")]
        FadeTime32 = 12,

        [Description("45.3 s")]
        FadeTime45P3 = 13,

        [Description("64 s")]
        FadeTime64 = 14,

        [Description("90 s")]
        FadeTime90P5 = 15
    }
}
