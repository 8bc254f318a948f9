/*
 * Recurrence choices: once, daily, weekly or monthly; Once is the default.
 */
namespace SympholightCore.Workflow.Blocks.Data
{
    public enum Period
    {
        Once,
        Daily,
        Weekly,
        Monthly
    }
}
