/*
 * Four value sources with no display attributes: Minimum, Maximum, Average and Change.
 */
namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public enum RdmValueSource
    {
        Minimum,
        Maximum,
        Average,
        Change
    }
}
