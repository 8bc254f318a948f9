/*
 * Log severities; their values follow declaration order, Debug 0 to Error 3.
 */
namespace SympholightCore.Workflow.Blocks.Data
{
    public enum LogLevel
    {
        Debug,
        Message,
        Warning,
        Error
    }
}
