/*
 * Rounding choice: nearest, up or down; Round is 0 and the default.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum RoundingRules
    {
        Round,
        RoundUp,
        RoundDown
    }
}
