/*
 * Empty marker result whose type alone tells callers that handling is finished.
 */
namespace A
{
    internal class AdminHandledResult : AdminModuleResult
    {
        public AdminHandledResult()
        {
        }
    }
}
