/*
 * Tells data ports from event ports; Data is 0 and the default.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public enum PortType
    {
        Data,
        Event
    }
}
