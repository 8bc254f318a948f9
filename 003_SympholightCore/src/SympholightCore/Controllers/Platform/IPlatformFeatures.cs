using Torverex.Devices.ENet.Management;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Device platform capabilities. The Can* flags say whether the matching operation is
    /// supported, so callers should check them before calling it.
    /// </summary>
    public interface IPlatformFeatures
    {
        bool CanRestart { get; }
        bool CanReset { get; }
        bool CanTriggerUpdate { get; }
        bool CanSetDateTime { get; }
        bool IsInErrorState { get; }

        bool CanGetProcessorSpeed { get; }
        bool CanGetProcessorCores { get; }
        bool CanGetProcessorLoad { get; }
        bool CanGetMemoryTotal { get; }
        bool CanGetMemoryFree { get; }
        bool CanGetPerformanceIndex { get; }
        bool CanAccessDeviceStatistics { get; }

        NetworkPortSettings NetworkPort1Settings { get; }
        NetworkPortSettings NetworkPort2Settings { get; }

        string ThirdPartyLicensesDocumentPath { get; }

        bool CanPowerOff { get; }

        /// <summary>
        /// Whether an update uploaded through the web pages can be installed (to WebUpdateTargetPath).
        /// </summary>
        bool CanTriggerWebUpdate { get; }

        string WebUpdateTargetPath { get; }

        bool CanCaptureNetworkPackets { get; }

        /// <summary>
        /// The stored settings of each network adapter, by adapter name.
        /// </summary>
        System.Collections.Generic.IReadOnlyDictionary<string, NetworkPortSettings> NetworkSettings { get; }

        /// <summary>
        /// Settable runtime and power-cycle counters kept by the platform.
        /// </summary>
        uint DeviceMinutes { get; set; }
        uint DeviceDutyMinutes { get; set; }
        ushort PowerCycles { get; set; }
        bool IsDutyTime { get; set; }

        System.Guid? ReadHardwareId();
        void Restart();
        void Reset();
        bool CheckForUpdate();
        void TriggerUpdate();
        void SetDateTime(System.DateTime dateTime);
        /// <summary>
        /// Returns whether synchronization with the given NTP server succeeded.
        /// </summary>
        bool SynchronizeTimeWithNtpServer(string ntpServer);

        /// <summary>
        /// Applies the settings for both network ports in one call.
        /// </summary>
        void ApplyNetworkSettings(NetworkPortSettings networkPort1Settings,
            NetworkPortSettings networkPort2Settings);

        /// <summary>
        /// Applies the settings of one network adapter, named as in NetworkSettings.
        /// </summary>
        void ApplyNetworkSettings(string adapterName, NetworkPortSettings settings);

        void InitializeNetworkSettings();
        void ShutdownNetwork();

        void PowerOff();

        /// <summary>
        /// Starts capturing the network packets of the adapter (null: of every adapter).
        /// </summary>
        void StartNetworkPacketCapture(string adapterName);

        void StopAllNetworkPacketCaptures();

        void VisualizeError(bool doVisualize = true);
        void VisualizeSympholightCooperation(bool isActive);
        uint GetProcessorSpeedMHz();
        uint GetProcessorLoad();
        uint GetProcessorCores();
        uint GetTotalMemory();
        uint GetFreeMemory();
        uint GetPerformanceIndex();
    }
}
