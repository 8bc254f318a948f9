/*
 * Value an RDM observer reports: minimum, maximum, average or change.
 */
namespace SympholightCore.Workflow.Blocks.Rdm.Model
{
    public enum RdmObserverValueSource
    {
        Minimum,
        Maximum,
        Average,
        Change
    }
}
