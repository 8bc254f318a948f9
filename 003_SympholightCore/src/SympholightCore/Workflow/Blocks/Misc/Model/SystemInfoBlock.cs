using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// The system info block: outputs only, telling the system's name, type, licence level,
    /// version, network addresses, backup role, engine frame rate, uptime and load, the loaded
    /// show and its sequences, and the devices found. Its type and port ids are this tree's own.
    /// </summary>
    public static class SystemInfoBlock
    {
        public static readonly IBlockType Type;

        public static readonly StringPortDescriptor SystemNamePort = new StringPortDescriptor("SystemName", "System Name", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor SystemTypePort = new StringPortDescriptor("SystemType", "System Type", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor GpioTypePort = new StringPortDescriptor("LicenseLevel", "License Level", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor VersionOutput = new StringPortDescriptor("Version", "Version", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor IpPort = new StringPortDescriptor("IpAddresses", "IP Addresses", PortDirection.Out, AllowedPortModes.Active);
        public static readonly BoolPortDescriptor BackupEnabledOutput = new BoolPortDescriptor("Muted", "Muted", PortDirection.Out, AllowedPortModes.Active);
        public static readonly BoolPortDescriptor BackupModeMasterOutput = new BoolPortDescriptor("BackupMaster", "Backup Master", PortDirection.Out, AllowedPortModes.Active);
        public static readonly BoolPortDescriptor BackupModeSlaveOutput = new BoolPortDescriptor("BackupSlave", "Backup Slave", PortDirection.Out, AllowedPortModes.Active);
        public static readonly DoublePortDescriptor FpsPort = new DoublePortDescriptor("EngineFps", "Engine FPS", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor UptimePort = new Int64PortDescriptor("Uptime", "Uptime (s)", PortDirection.Out, AllowedPortModes.Active);
        public static readonly DoublePortDescriptor ProcessorLoadPort = new DoublePortDescriptor("ProcessorLoad", "Processor Load", PortDirection.Out, AllowedPortModes.Active);
        public static readonly DoublePortDescriptor MemoryLoadPort = new DoublePortDescriptor("MemoryLoad", "Memory Load", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor ShowNameOutput = new StringPortDescriptor("ShowName", "Show Name", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor LastSavedTimestampOutput = new StringPortDescriptor("LastSaved", "Last Saved", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor TotalPlaybackSequencesOutput = new Int64PortDescriptor("Sequences", "Sequences", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor ActivePlaybackSequencesOutput = new Int64PortDescriptor("ActiveSequences", "Active Sequences", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor DetectedDevicesCountOutput = new Int64PortDescriptor("Devices", "Devices", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor ConnectedDevicesCountOutput = new Int64PortDescriptor("ConnectedDevices", "Connected Devices", PortDirection.Out, AllowedPortModes.Active);
        public static readonly Int64PortDescriptor DisconnectedDevicesCountOutput = new Int64PortDescriptor("DisconnectedDevices", "Disconnected Devices", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor LastConnectedDeviceOutput = new StringPortDescriptor("LastConnectedDevice", "Last Connected Device", PortDirection.Out, AllowedPortModes.Active);
        public static readonly StringPortDescriptor LastDisconnectedDeviceOutput = new StringPortDescriptor("LastDisconnectedDevice", "Last Disconnected Device", PortDirection.Out, AllowedPortModes.Active);

        static SystemInfoBlock()
        {
            Type = new BlockType("SystemInfo", "System Info", false, new IPortDescriptor[]
            {
                SystemNamePort, SystemTypePort, GpioTypePort, VersionOutput, IpPort, BackupEnabledOutput, BackupModeMasterOutput, BackupModeSlaveOutput,
                FpsPort, UptimePort, ProcessorLoadPort, MemoryLoadPort, ShowNameOutput, LastSavedTimestampOutput, TotalPlaybackSequencesOutput,
                ActivePlaybackSequencesOutput, DetectedDevicesCountOutput, ConnectedDevicesCountOutput, DisconnectedDevicesCountOutput,
                LastConnectedDeviceOutput, LastDisconnectedDeviceOutput
            }, new BlockPropertyDescriptor[0]);
        }
    }
}
