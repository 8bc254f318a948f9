namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// A task the core asks before the frontend starts (it may stop the instance, e.g. for a
    /// command-line job) and, when it asked for it, again with the frontend.
    /// </summary>
    public interface IRuntimeTask
    {
        RuntimeControlResult OnInitialize(out int errorLevel);

        void OnUninitialize(ISympholightFrontend frontend);
    }
}
