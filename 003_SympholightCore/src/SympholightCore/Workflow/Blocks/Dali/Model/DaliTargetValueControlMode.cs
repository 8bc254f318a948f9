/*
 * Byte-backed choice between setting a DALI target directly and ramping it by gradient.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public enum DaliTargetValueControlMode : byte
    {
        [Description("Direct")]
        Direct,

        [Description("Ramp by Gradient")]
        RampByGradient
    }
}
