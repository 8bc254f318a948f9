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

        void InitializeNetworkSettings();
        void ShutdownNetwork();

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
