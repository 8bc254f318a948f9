/*
 * Byte-backed DALI fade rate with values 1 to 15. Each member has a Description giving steps per
 * second, and no member has value 0.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    /// <summary>
    /// Describes the fade rate of a DALI Style target value change
    /// </summary>
    public enum DaliFadeRate : byte
    {
        /// <summary>
        /// Each step up in value divides the rate by about 1.41 (358/253 ≈ 1.41, 253/179 ≈ 1.41),
        /// so the rate halves about every two values.
        /// </summary>
        [Description("358 steps/s")]
        FadeRate358 = 1,

        [Description("253 steps/s")]
        FadeRate253 = 2,

        [Description("179 steps/s")]
        FadeRate179 = 3,

        [Description("126 steps/s")]
        FadeRate126 = 4,

        [Description("89 steps/s")]
        FadeRate89 = 5,

        [Description("63 steps/s")]
        FadeRate63 = 6,

        [Description("45 steps/s")]
        FadeRate45 = 7,

        [Description("32 steps/s")]
        FadeRate32 = 8,

        [Description("22 steps/s")]
        FadeRate22 = 9,

        [Description("16 steps/s")]
        FadeRate16 = 10,

        [Description("11 steps/s")]
        FadeRate11 = 11,

        [Description("8 steps/s")]
        FadeRate8 = 12,

        [Description("6 steps/s")]
        FadeRate6 = 13,

        [Description("4 steps/s")]
        FadeRate4 = 14,

        [Description("2.8 steps/s")]
        FadeRate2P8 = 15
    }
}
