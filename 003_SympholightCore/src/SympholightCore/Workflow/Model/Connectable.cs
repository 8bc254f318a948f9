/*
 * Yes/no connectability flag; No is 0 and the default.
 */
namespace SympholightCore.Workflow.Model
{
    public enum Connectable
    {
        No,
        Yes
    }
}
