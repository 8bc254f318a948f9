using System;
using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Management;

namespace SympholightCore.AppConfiguration.Overrides
{
    /// <summary>
    /// The platform features of a machine that is not one of the product's own devices: it has
    /// no managed network ports, no device statistics and no power controls (restart, reset,
    /// setting the clock), and reports its processor cores. The platforms override what they
    /// add.
    /// </summary>
    public abstract class PlatformFeatures : IPlatformFeatures
    {
        public virtual bool CanRestart => false;

        public virtual bool CanReset => false;

        public virtual bool CanTriggerUpdate => false;

        public virtual bool CanSetDateTime => false;

        public bool IsInErrorState { get; private set; }

        public virtual bool CanGetProcessorSpeed => false;

        public virtual bool CanGetProcessorCores => true;

        public virtual bool CanGetProcessorLoad => false;

        public virtual bool CanGetMemoryTotal => false;

        public virtual bool CanGetMemoryFree => false;

        public virtual bool CanGetPerformanceIndex => false;

        public virtual bool CanAccessDeviceStatistics => false;

        public NetworkPortSettings NetworkPort1Settings => null;

        public NetworkPortSettings NetworkPort2Settings => null;

        public string ThirdPartyLicensesDocumentPath => null;

        public virtual bool CanPowerOff => false;

        public virtual bool CanTriggerWebUpdate => false;

        public virtual string WebUpdateTargetPath => null;

        public virtual bool CanCaptureNetworkPackets => false;

        public System.Collections.Generic.IReadOnlyDictionary<string, NetworkPortSettings> NetworkSettings { get; } = new System.Collections.Generic.Dictionary<string, NetworkPortSettings>();

        public uint DeviceMinutes { get; set; }

        public uint DeviceDutyMinutes { get; set; }

        public ushort PowerCycles { get; set; }

        public bool IsDutyTime { get; set; }

        public Guid? ReadHardwareId()
        {
            return null;
        }

        public void Restart()
        {
            throw new NotSupportedException("This platform cannot restart.");
        }

        public void Reset()
        {
            throw new NotSupportedException("This platform cannot reset.");
        }

        public virtual bool CheckForUpdate()
        {
            return false;
        }

        public virtual void TriggerUpdate()
        {
            throw new NotSupportedException("This platform cannot update itself.");
        }

        public virtual void PowerOff()
        {
            throw new NotSupportedException("This platform cannot power off.");
        }

        public virtual void StartNetworkPacketCapture(string adapterName)
        {
            throw new NotSupportedException("This platform cannot capture network packets.");
        }

        public virtual void StopAllNetworkPacketCaptures()
        {
        }

        public void SetDateTime(DateTime dateTime)
        {
            throw new NotSupportedException("This platform cannot set the clock.");
        }

        public bool SynchronizeTimeWithNtpServer(string ntpServer)
        {
            return false;
        }

        /// <summary>
        /// There are no managed ports, so there is nothing to apply, set up or shut down.
        /// </summary>
        public void ApplyNetworkSettings(NetworkPortSettings networkPort1Settings, NetworkPortSettings networkPort2Settings)
        {
        }

        public void ApplyNetworkSettings(string adapterName, NetworkPortSettings settings)
        {
        }

        public void InitializeNetworkSettings()
        {
        }

        public void ShutdownNetwork()
        {
        }

        public void VisualizeError(bool doVisualize = true)
        {
            IsInErrorState = doVisualize;
        }

        public void VisualizeSympholightCooperation(bool isActive)
        {
        }

        public uint GetProcessorSpeedMHz()
        {
            return 0;
        }

        public uint GetProcessorLoad()
        {
            return 0;
        }

        public uint GetProcessorCores()
        {
            return (uint)Environment.ProcessorCount;
        }

        public virtual uint GetTotalMemory()
        {
            return 0;
        }

        public virtual uint GetFreeMemory()
        {
            return 0;
        }

        public uint GetPerformanceIndex()
        {
            return 0;
        }
    }
}
