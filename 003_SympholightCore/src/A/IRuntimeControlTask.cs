/*
 * Contract for a runtime control task that takes a frontend and, when run, reports an extra
 * integer code; also a three-member enum.
 */
namespace A
{
    using SympholightCore.AppConfiguration;

    internal interface IRuntimeControlTask
    {
        RuntimeControlResult Execute(out int code);
        void AttachFrontend(ISympholightFrontend frontend);
    }

    internal enum ProcessingStage
    {
        E,
        M,
        K
    }
}
