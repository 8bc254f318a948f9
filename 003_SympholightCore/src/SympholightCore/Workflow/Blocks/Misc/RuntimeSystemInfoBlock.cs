/*
 * Publishes facts about the running system on output data ports. The constructor looks up the
 * ports, sets the fixed system type and version, subscribes to configuration, license,
 * device-manager and network-address events, and calls each handler once so the ports start
 * filled. Handlers then update their ports as things change, while OnTimerElapsed, at most about
 * once a second, refreshes frame rate, uptime, processor and memory load, show name and save time,
 * and playback sequence counts. OnDestroy removes every subscription; RunInternal does no work,
 * since the ports are driven only by events and the timer.
 */
namespace SympholightCore.Workflow.Blocks.Misc
{
    using Math = System.Math;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using Torverex;
    using Torverex.Base;
    using Torverex.Base.Net;
    using Torverex.Base.Protection;
    using Torverex.Base.Utils;
    using Torverex.Base.Utils.CustomAttributes;
    using Torverex.Content.Model;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.Common;
    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.DeviceManagement;
    using Torverex.OldRenderEngine.Engine.Core;
    using Torverex.Scripting.Compatibility;
    using SympholightCore.ShowManagement.Persistence;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    #region Blockset SystemInfoPort
    internal sealed class RuntimeSystemInfoBlock : RuntimeBlock
    #endregion
    {
        #region OutputPorts
        #region StringProperties
        #region Enumerated
        #region SerialOutput
        #region SystemName
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<string> systemNamePort;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region SerialNumberInput
        #region GpioType
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Receives the name of the current license level, written in
        /// ProtectionServiceOnCurrentLicenseLevelChanged.
        /// </summary>
        private readonly RuntimeDataPort<string> gpioTypePort;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region IpAddressesOutput
        #region Ip
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<string> ipPort;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region BackupEnabledOutput
        #region Enabled
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Carries the device manager's IsMuted flag, written in DevicesManagerOnIsMutedChanged.
        /// </summary>
        private readonly RuntimeDataPort<bool> backupEnabledPort;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region BackupModeOutput
        #region Master
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// The master and slave ports are never both true, and both are false while backup is
        /// disabled.
        /// </summary>
        private readonly RuntimeDataPort<bool> backupModeMasterPort;
        #endregion
        #endregion
        #endregion
        #endregion

        #region Slave
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<bool> backupModeSlavePort;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region EngineFpsOutput
        #region Fps
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Frame rate rounded to two decimals, refreshed by the timer.
        /// </summary>
        private readonly RuntimeDataPort<double> enginePortFps;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region EngineUptimeOutput
        #region Uptime
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Whole seconds elapsed since the counter reading captured by the factory.
        /// </summary>
        private readonly RuntimeDataPort<long> engineUptimeSeconds;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region EngineProcessorLoadOutput
        #region ProcessorLoad
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Holds the platform's processor load divided by 100 and rounded to four decimals.
        /// </summary>
        private readonly RuntimeDataPort<double> engineProcessorLoadPercent;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region EngineMemoryLoadOutput
        #region MemoryLoad
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Fraction of total memory in use, rounded to four decimals; left untouched when the
        /// platform reports zero total memory.
        /// </summary>
        private readonly RuntimeDataPort<double> memoryLoadPercent;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region ShowNameOutput
        #region ShowName
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<string> showNameOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region ShowLastSavedTimestampOutput
        #region LastSavedTimestamp
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<string> lastShowSavedTimestampOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region PlaybackSequencesOutput
        #region TotalPlaybackSequences
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Written by the timer only when the sequence count differs from the port's current value.
        /// </summary>
        private readonly RuntimeDataPort<long> totalPlaybackSequencesOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region PlaybackSequencesOutput
        #region ActivePlaybackSequences
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<long> activePlaybackSequencesOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region DevicesCountOutput
        #region TotalDetectedDevices
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Interface counts from DevicesManagerOnInterfacesChanged; the disconnected count is
        /// always total minus connected.
        /// </summary>
        private readonly RuntimeDataPort<long> totalDetectedDevicesOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region DevicesCountOutput
        #region ConnectedDevices
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<long> connectedDevicesCountOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region DevicesCountOutput
        #region DisconnectedDevices
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<long> disconnectedDevicesCountOutput;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region LastConnectedDeviceOutput
        #region DeviceName
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        /// <summary>
        /// Written only by live device events; nothing is written here at construction.
        /// </summary>
        private readonly RuntimeDataPort<string> lastConnectedDeviceName;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region LastDisconnectedDeviceOutput
        #region DeviceName
        #region Context
        #region Descriptor
        #region ChannelIdentifier
        private readonly RuntimeDataPort<string> lastDisconnectedDeviceName;
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region Fields
        private readonly ISympholightConfigurationInternal configuration;
        private readonly DevicesManager devicesManager;
        private readonly EngineCore engine;
        /// <summary>
        /// Counter reading taken when the factory was built and shared by every block it creates;
        /// uptime is measured from it.
        /// </summary>
        private readonly long fiveHertzHighSpeedCounterMicros;
        private readonly IPlatformFeatures platformFeatures;
        private readonly ShowFileManager showManager;
        private readonly RuntimeContent runtimeContent;
        private readonly IProtectionService protectionService;
        /// <summary>
        /// Counter time of the last timer refresh; it starts at zero, so the first timer event past
        /// one million microseconds of counter time triggers a refresh.
        /// </summary>
        private long lastFpsAndProcessorUpdateMicros;
        #endregion

        /// <summary>
        /// Every dependency comes from RuntimeSystemInfoBlockFactory except the protection service,
        /// which is resolved here through IoC.
        /// </summary>
        public RuntimeSystemInfoBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized isInitializedCallback,
            Guid definitionId,
            object parent,
            WorkflowScheduleModes schedule,
            Guid instanceId,
            ISympholightConfigurationInternal configuration,
            SympholightHardwareBase hardware,
            DevicesManager devicesManager,
            EngineCore engine,
            long fiveHertzHighSpeedCounterMicros,
            IPlatformFeatures platformFeatures,
            ShowFileManager showManager,
            RuntimeContent content)
            : base(model, isInitializedCallback, SystemInfoBlock.Type, definitionId, parent, schedule, instanceId)
        {
            this.configuration = configuration;
            this.devicesManager = devicesManager;
            this.engine = engine;
            this.fiveHertzHighSpeedCounterMicros = fiveHertzHighSpeedCounterMicros;
            this.platformFeatures = platformFeatures;
            this.showManager = showManager;
            this.runtimeContent = content;
            this.protectionService = IoC.Get<IProtectionService>();

            #region PortDefinitionGetPortUse
            this.systemNamePort = this.GetPort<string, string>(SystemInfoBlock.SystemNamePort);
            // System type and version are set once at the end of the constructor, so their ports
            // are kept only as locals.
            var systemTypePort = this.GetPort<string, string>(SystemInfoBlock.SystemTypePort);
            this.enginePortFps = this.GetPort<double, double>(SystemInfoBlock.FpsPort);
            this.engineUptimeSeconds = this.GetPort<long, long>(SystemInfoBlock.UptimePort);
            this.engineProcessorLoadPercent = this.GetPort<double, double>(SystemInfoBlock.ProcessorLoadPort);
            this.memoryLoadPercent = this.GetPort<double, double>(SystemInfoBlock.MemoryLoadPort);
            this.ipPort = this.GetPort<string, string>(SystemInfoBlock.IpPort);
            this.gpioTypePort = this.GetPort<string, string>(SystemInfoBlock.GpioTypePort);
            this.showNameOutput = this.GetPort<string, string>(SystemInfoBlock.ShowNameOutput);
            this.lastShowSavedTimestampOutput = this.GetPort<string, string>(SystemInfoBlock.LastSavedTimestampOutput);
            this.totalPlaybackSequencesOutput = this.GetPort<long, long>(SystemInfoBlock.TotalPlaybackSequencesOutput);
            this.activePlaybackSequencesOutput = this.GetPort<long, long>(SystemInfoBlock.ActivePlaybackSequencesOutput);
            this.totalDetectedDevicesOutput = this.GetPort<long, long>(SystemInfoBlock.DetectedDevicesCountOutput);
            this.connectedDevicesCountOutput = this.GetPort<long, long>(SystemInfoBlock.ConnectedDevicesCountOutput);
            this.disconnectedDevicesCountOutput = this.GetPort<long, long>(SystemInfoBlock.DisconnectedDevicesCountOutput);
            this.lastConnectedDeviceName = this.GetPort<string, string>(SystemInfoBlock.LastConnectedDeviceOutput);
            this.lastDisconnectedDeviceName = this.GetPort<string, string>(SystemInfoBlock.LastDisconnectedDeviceOutput);
            this.backupEnabledPort = this.GetPort<bool, bool>(SystemInfoBlock.BackupEnabledOutput);
            this.backupModeMasterPort = this.GetPort<bool, bool>(SystemInfoBlock.BackupModeMasterOutput);
            this.backupModeSlavePort = this.GetPort<bool, bool>(SystemInfoBlock.BackupModeSlaveOutput);
            var versionOutput = this.GetPort<string, string>(SystemInfoBlock.VersionOutput);
            #endregion

            // Each subscription is followed by a direct call to its handler so the port already
            // holds the current state before any event arrives; an empty property name stands for
            // a change to all properties.
            this.configuration.PropertyChanged += this.ConfigurationOnPropertyChanged;
            this.ConfigurationOnPropertyChanged(this.configuration, new PropertyChangedEventArgs(string.Empty));

            this.protectionService.CurrentLicenseLevelChanged += this.ProtectionServiceOnCurrentLicenseLevelChanged;
            // Old and new value are both the current level; the handler reads only NewValue.
            this.ProtectionServiceOnCurrentLicenseLevelChanged(this.protectionService, new ValueChangedEventArgs<LicenseLevel>(this.protectionService.LicenseLevel, this.protectionService.LicenseLevel));

            this.devicesManager.IsMutedChanged += this.DevicesManagerOnIsMutedChanged;
            this.DevicesManagerOnIsMutedChanged(this.devicesManager, this.devicesManager.IsMuted);

            this.devicesManager.InterfacesChanged += this.DevicesManagerOnInterfacesChanged;
            this.DevicesManagerOnInterfacesChanged(this.devicesManager, EventArgs.Empty);

            // The live device events are not seeded, so the last connected and last disconnected
            // name ports stay unset until a device is added or removed.
            this.devicesManager.LiveDeviceAdded += this.DevicesManagerOnLiveDeviceAdded;
            this.devicesManager.LiveDeviceRemoved += this.DevicesManagerOnLiveDeviceRemoved;

            ExtendedNetworkChange.NetworkAddressChanged += this.NetworkChangeOnNetworkAddressChanged;
            // Passing this as sender makes no difference because the handler reads neither
            // argument.
            this.NetworkChangeOnNetworkAddressChanged(this, EventArgs.Empty);

            // There is no default branch, so hardware values without a case leave the system type
            // port unset.
            switch (hardware)
            {
                case SympholightHardwareBase.SympholightHd:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia HD");
                        break;
                    }

                case SympholightHardwareBase.SympholightHdDmx256:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia HD DMX256");
                        break;
                    }

                case SympholightHardwareBase.SympholightHdDmx512:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia HD DMX512");
                        break;
                    }

                case SympholightHardwareBase.SympholightDi:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia DI");
                        break;
                    }

                case SympholightHardwareBase.SympholightDiDmx256:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia DI DMX256");
                        break;
                    }

                case SympholightHardwareBase.SympholightDiDmx512:
                    {
                        systemTypePort.SetValueFromOwner(this, "Essentia DI DMX512");
                        break;
                    }
            }

            // Combines the assembly version with the service release number from its
            // ApplicationServiceReleaseVersionNumberAttribute; indexing [0] means the constructor
            // throws when the assembly lacks that attribute.
            versionOutput.SetValueFromOwner(
                this,
                Assembly.GetExecutingAssembly().GetName().Version.ToVersionString(((ApplicationServiceReleaseVersionNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), false)[0]).ServiceReleaseNumber));
        }

        #region Methods
        /// <summary>
        /// Every subscription made in the constructor is removed before base cleanup, so the
        /// configuration, license, device and network sources no longer call into this block or
        /// keep a reference to it.
        /// </summary>
        protected override void OnDestroy()
        {
            this.configuration.PropertyChanged -= this.ConfigurationOnPropertyChanged;

            this.protectionService.CurrentLicenseLevelChanged -= this.ProtectionServiceOnCurrentLicenseLevelChanged;

            this.devicesManager.IsMutedChanged -= this.DevicesManagerOnIsMutedChanged;
            this.devicesManager.InterfacesChanged -= this.DevicesManagerOnInterfacesChanged;
            this.devicesManager.LiveDeviceAdded -= this.DevicesManagerOnLiveDeviceAdded;
            this.devicesManager.LiveDeviceRemoved -= this.DevicesManagerOnLiveDeviceRemoved;

            ExtendedNetworkChange.NetworkAddressChanged -= this.NetworkChangeOnNetworkAddressChanged;

            base.OnDestroy();
        }

        /// <inheritdoc />
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Runs are accepted without work; all outputs come from events and the timer.
            waitingForBlocks = null;

            return true;
        }

        /// <inheritdoc />
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // Base handling runs on every tick, including those the one-second check below skips.
            base.OnTimerElapsed(eventTimeInMicros);

            // Throttles the refresh to one per second of counter time: with the last refresh at
            // 5,000,000 µs, an event at 5,900,000 µs is skipped because 5,000,000 is not below
            // 4,900,000, while one at 6,000,001 µs passes.
            if (this.lastFpsAndProcessorUpdateMicros < (eventTimeInMicros - 1000000))
            {
                this.lastFpsAndProcessorUpdateMicros = eventTimeInMicros;

                // Rounded to two places, so 59.9437 is published as 59.94.
                this.enginePortFps.SetValueFromOwner(this, Math.Round(this.engine.Fps, 2));
                // Integer division on longs drops the fraction: 90,700,000 µs since the captured
                // start yields 90 seconds.
                this.engineUptimeSeconds.SetValueFromOwner(this, (HighResolutionCounter.MicrosValue - this.fiveHertzHighSpeedCounterMicros) / (1000 * 1000));
                // The load is divided by 100 and rounded to four places, so 37.5 becomes 0.375.
                this.engineProcessorLoadPercent.SetValueFromOwner(this, Math.Round(this.platformFeatures.GetProcessorLoad() / 100d, 4));

                var memlo = this.platformFeatures.GetTotalMemory();
                // A zero total would divide by zero, so the memory port then keeps its previous
                // value; with 8000 total and 2000 free it receives 0.75.
                if (memlo > 0)
                {
                    this.memoryLoadPercent.SetValueFromOwner(this, Math.Round((double)(memlo - this.platformFeatures.GetFreeMemory()) / (double)memlo, 4));
                }

                #region Show
                {
                    // Show outputs are written only when the value differs, so an unchanged show
                    // causes no port update each second.
                    if (this.showManager.ShowName != this.showNameOutput.CurrentValue)
                    {
                        this.showNameOutput.SetValueFromOwner(this, this.showManager.ShowName);
                    }

                    // An invalid save date becomes an empty string; a real one is formatted with
                    // the invariant culture so the text does not depend on the machine's locale.
                    var newLastSavedTimestamp = this.showManager.ShowSaveTimestamp != ShowFileManager.InvalidSaveDate ? this.showManager.ShowSaveTimestamp.ToString("yyyy-MM-dd HH\\hmm\\mss\\sfff\\ms", CultureInfo.InvariantCulture) : string.Empty;
                    if (newLastSavedTimestamp != this.lastShowSavedTimestampOutput.CurrentValue)
                    {
                        this.lastShowSavedTimestampOutput.SetValueFromOwner(this, this.showManager.ShowSaveTimestamp != ShowFileManager.InvalidSaveDate ? this.showManager.ShowSaveTimestamp.ToString("yyyy-MM-dd HH\\hmm\\mss\\sfff\\ms", CultureInfo.InvariantCulture) : string.Empty);
                    }
                }
                #endregion

                #region Playback sequences
                {
                    // The number of instances feeds the total output, and the loop below counts
                    // the active ones.
                    var sequences = this.runtimeContent.GetAllInstances(Sequence.Class);

                    var activeSequences = 0;

                    for (int i = 0; i < sequences.Count; i++)
                    {
                        var sequence = sequences[i];
                        // An instance counts as active whenever its playback state is anything
                        // other than None.
                        if (sequence.GetPropertyValue(Sequence.PropertyPlaybackState) != PlaybackState.None)
                        {
                            activeSequences++;
                        }

                        // Every returned instance is released once its state has been read,
                        // whether it was active or not.
                        sequence.Release();
                    }

                    // Both counts are compared with the ports' current values so only changes are
                    // written.
                    if (sequences.Count != this.totalPlaybackSequencesOutput.CurrentValue)
                    {
                        this.totalPlaybackSequencesOutput.SetValueFromOwner(this, sequences.Count);
                    }

                    if (activeSequences != this.activePlaybackSequencesOutput.CurrentValue)
                    {
                        this.activePlaybackSequencesOutput.SetValueFromOwner(this, activeSequences);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Runs for any configuration property, not only those it reads, and rewrites the name and
        /// both backup ports every time.
        /// </summary>
        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null name passes null through the whole chain; otherwise the user-name and
            // machine-name placeholders are replaced with the current environment values.
            this.systemNamePort.SetValueFromOwner(this, this.configuration.Name?.Replace(DeviceNameConstants.UserNameVariable, System.Environment.UserName).Replace(DeviceNameConstants.MachineNameVariable, System.Environment.MachineName));

            // Master needs backup enabled and master set; slave needs backup enabled and master
            // not set, so disabled backup makes both false.
            var isBackup = this.configuration.IsBackupEnabled && this.configuration.IsBackupMaster;
            this.backupModeMasterPort.SetValueFromOwner(this, isBackup);
            this.backupModeSlavePort.SetValueFromOwner(this, this.configuration.IsBackupEnabled && !this.configuration.IsBackupMaster);
        }

        private void ProtectionServiceOnCurrentLicenseLevelChanged(object sender, ValueChangedEventArgs<LicenseLevel> e)
        {
            var licenseLevel = e.NewValue;

            // Levels without a case leave the port holding its previous text.
            switch (licenseLevel)
            {
                case LicenseLevel.Unlocked:
                {
                    this.gpioTypePort.SetValueFromOwner(this, "Unlocked");
                    break;
                }

                case LicenseLevel.Basic:
                {
                    this.gpioTypePort.SetValueFromOwner(this, "Basic");
                    break;
                }

                case LicenseLevel.Professional:
                {
                    this.gpioTypePort.SetValueFromOwner(this, "Professional");
                    break;
                }

                case LicenseLevel.Ultimate:
                {
                    this.gpioTypePort.SetValueFromOwner(this, "Ultimate");
                    break;
                }

                case LicenseLevel.UltimateLE:
                {
                    this.gpioTypePort.SetValueFromOwner(this, "UltimateLE");
                    break;
                }
            }
        }

        /// <summary>
        /// Forwards the muted flag unchanged to backupEnabledPort.
        /// </summary>
        private void DevicesManagerOnIsMutedChanged(object sender, bool e)
        {
            this.backupEnabledPort.SetValueFromOwner(this, e);
        }

        private void DevicesManagerOnInterfacesChanged(object sender, EventArgs e)
        {
            var interfaces = this.devicesManager.GetInterfaces();
            var totalInterfaces = 0;
            var connectedInterfaces = 0;
            // Only interfaces with a system device count, and connected ones also need a live
            // device; five interfaces with four system devices, three of them live, give 4 total,
            // 3 connected and 1 disconnected.
            for (int i = 0; i < interfaces.Length; i++)
            {
                if (interfaces[i].SystemDevice != null)
                {
                    totalInterfaces++;

                    if (interfaces[i].LiveDevice != null)
                    {
                        connectedInterfaces++;
                    }
                }
            }

            this.totalDetectedDevicesOutput.SetValueFromOwner(this, totalInterfaces);
            this.connectedDevicesCountOutput.SetValueFromOwner(this, connectedInterfaces);
            // Derived rather than counted, so total always equals connected plus disconnected.
            this.disconnectedDevicesCountOutput.SetValueFromOwner(this, totalInterfaces - connectedInterfaces);
        }

        /// <summary>
        /// Only the name is kept, so the port shows the most recently added device.
        /// </summary>
        private void DevicesManagerOnLiveDeviceAdded(object sender, ValueEventArgs<ILiveDevice> e)
        {
            var deviceName = e.Value.Name;
            this.lastConnectedDeviceName.SetValueFromOwner(this, deviceName);
        }

        private void DevicesManagerOnLiveDeviceRemoved(object sender, ValueEventArgs<ILiveDevice> e)
        {
            this.lastDisconnectedDeviceName.SetValueFromOwner(this, e.Value.Name);
        }

        /// <summary>
        /// Rebuilds the whole address list on each change instead of patching it.
        /// </summary>
        private void NetworkChangeOnNetworkAddressChanged(object sender, EventArgs e)
        {
            var ip = new List<string>();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only Ethernet and Wi-Fi interfaces that are up contribute; loopback, tunnel and
                // down interfaces are skipped.
                if ((networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet) ||
                    (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        // Each IPv4 entry returned for the interface adds the text of its first
                        // item, so one interface can contribute several addresses.
                        var ipInfo = Torverex.Devices.ENet.Management.ENetPort.GetIPv4Info(networkInterface);
                        foreach (var tuple in ipInfo)
                        {
                            ip.Add(tuple.Item1.ToString());
                        }
                    }
                }
            }

            // Addresses are joined with semicolons, so two addresses give "first;second"; the
            // Count check keeps Aggregate, which throws on an empty list, from running and
            // publishes an empty string instead.
            this.ipPort.SetValueFromOwner(this, ip.Count > 0 ? ip.Aggregate((i, j) => i + ";" + j) : string.Empty);
        }
        #endregion
    }
}
