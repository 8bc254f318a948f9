/*
 * Five comparison operators; Equals is 0 and so the default.
 */
namespace SympholightCore.Workflow.Blocks.Data
{
    public enum CompareOperator
    {
        Equals,
        SmallerThan,
        GreaterThan,
        SmallerThanOrEquals,
        GreaterThanOrEquals
    }
}
