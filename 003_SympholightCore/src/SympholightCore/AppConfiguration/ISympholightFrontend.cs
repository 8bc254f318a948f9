/*
 * Contract for the front end over a SympholightInstance backend, covering update checks and
 * installation, initialization, log4net appender setup on two hierarchies, the run loop, shutdown
 * requests and deinitialization.
 */
using log4net.Repository.Hierarchy;


namespace SympholightCore.AppConfiguration
{
    public interface ISympholightFrontend
    {
        SympholightInstance Backend { get; }

        void VisualizeInitialization();
        /// <summary>
        /// The three out values match PrepareUpdate's parameters, so they can be passed straight
        /// on.
        /// </summary>
        bool CheckForUpdates(out string currentVersion, out string newVersion, out string installerPath);
        bool PrepareUpdate(string currentVersion, string newVersion, string installerPath);
        bool PerformUpdate();
        bool Initialize();
        void PrepareInitialize();
        void AppendLogFrontend(bool silent, Hierarchy loggerHierarchy, Hierarchy notifierHierarchy);
        int RunFrontend();
        bool RequestShutdown();
        void Deinitialize();
    }
}
