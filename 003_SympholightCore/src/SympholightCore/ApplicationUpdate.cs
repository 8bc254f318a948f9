namespace SympholightCore {
    using System;
    using Torverex.Contracts.Internal;
    using SympholightCore.AppConfiguration;


    /// <summary>
    /// Provides methods for finding and installing updates to the application.
    /// </summary>
    public class ApplicationUpdate : IApplicationUpdate {
        /// <summary>
        /// Required by the constructor, which throws ArgumentNullException when it is missing.
        /// </summary>
        readonly ISympholightFrontend m_Frontend;
        CoreLifetimeManager m_CoreLifetimeManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpdate" /> class.
        /// </summary>
        /// <param name="frontend">Provides access to functionality for finding updates.</param>
        public ApplicationUpdate(ISympholightFrontend frontend) {
            if (frontend == null) {
                throw new ArgumentNullException("frontend");
            }

            this.m_Frontend = frontend;
        }

        /// <summary>
        /// Sets the CoreLifetimeManager.
        /// </summary>
        public CoreLifetimeManager CoreLifetimeManager {
            // Write-only. It must be assigned before CheckForAndPerformUpdate finds an available
            // update, because the update path calls into it.
            set {
                this.m_CoreLifetimeManager = value;
            }
        }

        /// <summary>
        /// Checks if an application update is available and applies it if so.
        /// </summary>
        /// <returns><c>true</c> when an update is available and installed, <c>false</c> otherwise.</returns>
        public bool CheckForAndPerformUpdate() {
            string localFilePath, fileName, currentBuildNumber;

            // The && chain short-circuits. PrepareUpdate runs only after CheckForUpdates returns
            // true, and the shutdown steps run only after preparation succeeds. If any step fails,
            // nothing is shut down and false is returned.
            if (this.m_Frontend != null &&
                this.m_Frontend.CheckForUpdates(out localFilePath, out fileName, out currentBuildNumber) &&
                this.m_Frontend.PrepareUpdate(localFilePath, fileName, currentBuildNumber)) {

                // Shutdown is requested and the core is released before PerformUpdate is invoked.
                // Moving PerformUpdate earlier would start the update while the core is still
                // held.
                this.m_Frontend.RequestShutdown();
                this.m_CoreLifetimeManager.ReleaseCore();
                this.m_Frontend.PerformUpdate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if an application update is available.
        /// </summary>
        /// <returns><c>true</c> when an application update is available, <c>false</c> otherwise.</returns>
        public bool IsUpdateAvailable() {
            string localFilePath, fileName, currentBuildNumber;
            // Same check as the update path, but nothing is prepared or installed. The out values
            // are discarded.
            return this.m_Frontend != null && this.m_Frontend.CheckForUpdates(out localFilePath, out fileName, out currentBuildNumber);
        }
    }
}
