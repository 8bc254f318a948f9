/*
 * Supplies platform details through IPlatformInformation. The hardware base is worked out again on
 * each read from whether the TiUsb service is available. The log directory is fixed at
 * construction, and the configuration path is built on each read through the injected path helper.
 */
using System;
using Torverex.Contracts.Internal;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Management;


namespace Sympholight.Platform {
    public class PlatformInformationSympholightUi : IPlatformInformation {

        private readonly IPathHelper pathHelper;

        private readonly string logDirectory;


        /// <summary>
        /// Rejects a null helper and a null or empty log directory, so the properties can use both
        /// without further checks.
        /// </summary>
        public PlatformInformationSympholightUi(IPathHelper pathHelper, string logDirectory) {

            if (pathHelper == null) {
                throw new ArgumentNullException("pathHelper");
            }

            if (string.IsNullOrEmpty(logDirectory)) {
                throw new ArgumentException("The log directory must not be null or empty.", "logDirectory");
            }

            this.pathHelper = pathHelper;
            this.logDirectory = logDirectory;
        }

        #region IPlatformInformation Members

        public SympholightHardwareBase HardwareBase {
            get {
                // Not cached, so the answer follows the service's availability at the moment of
                // each read: B2 when available, Binary otherwise.
                if (TiUsbManager.IsServiceAvailable())
                    return SympholightHardwareBase.B2;
                else
                    return SympholightHardwareBase.Binary;
            }
        }

        public string LogDirectory { get { return this.logDirectory; } }

        /// <summary>
        /// Asks the helper for a Configuration folder under common application data, using the
        /// versioned-only form.
        /// </summary>
        public string ConfigurationPath { get { return this.pathHelper.GetPath(RootPathKind.CommonApplicationData, VersionedPath.VersionedOnly, @"Configuration"); } }

        #endregion
    }
}
