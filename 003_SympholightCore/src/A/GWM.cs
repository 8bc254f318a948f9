/*
 * Publishes system status into the workflow through the output ports of one runtime block: system
 * name, licence and platform labels, version, mute state, device and sequence counts, network
 * addresses and backup role. Values that come with change notifications are pushed by event
 * handlers; the constructor subscribes each one and then calls it once directly, so the port has a
 * value before the first event arrives. OnDestroy removes those same subscriptions. Values with no
 * notification (frame rate, uptime, processor and memory load, show name, save time, sequence
 * counts) are polled in OnTimerElapsed about once per second. The factory holds the shared
 * services and a start time and passes them to every block it creates.
 */
namespace A;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Torverex.Base.Protection;
using Torverex.Base.Utils;
using Torverex.Base.Utils.CustomAttributes;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Network;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

internal sealed class SystemInfoRuntimeBlock : RuntimeBlock
{
    private readonly RuntimeDataPort<string> systemNamePort;
    private readonly RuntimeDataPort<string> platformPort;
    private readonly RuntimeDataPort<bool> mutedPort;
    private readonly RuntimeDataPort<double> fpsPort;
    private readonly RuntimeDataPort<long> uptimePort;
    private readonly RuntimeDataPort<double> cpuLoadPort;
    private readonly RuntimeDataPort<double> memoryUsagePort;
    private readonly RuntimeDataPort<string> ipAddressesPort;
    private readonly RuntimeDataPort<string> showNamePort;
    private readonly RuntimeDataPort<string> lastSavePort;
    private readonly RuntimeDataPort<long> devicesCountPort;
    private readonly RuntimeDataPort<long> liveDevicesCountPort;
    private readonly RuntimeDataPort<long> missingDevicesCountPort;
    private readonly RuntimeDataPort<long> sequencesCountPort;
    private readonly RuntimeDataPort<long> runningSequencesCountPort;
    private readonly RuntimeDataPort<string> removedDeviceNamePort;
    private readonly RuntimeDataPort<string> addedDeviceNamePort;
    private readonly RuntimeDataPort<bool> isMasterNodePort;
    private readonly RuntimeDataPort<bool> isBackupNodePort;

    private readonly ISympholightConfigurationInternal configuration;
    private readonly IDevicesManager devicesManager;
    private readonly EngineCore engineCore;
    /// <summary>
    /// Microsecond counter reading taken when the factory was constructed, so uptime counts from
    /// then and not from this block's creation.
    /// </summary>
    private readonly long startTime;
    private readonly IPlatformFeatures platformFeatures;
    private readonly IShowFileManager showFileManager;
    private readonly RuntimeContent runtimeContent;
    /// <summary>
    /// Kept so that OnDestroy unsubscribes from the same object the constructor subscribed to.
    /// </summary>
    private readonly EY license;

    /// <summary>
    /// Microsecond time of the last polled update. Because it starts at zero, the first poll runs
    /// only once the event time passes one second.
    /// </summary>
    private long lastUpdateTime = 0;
    public SystemInfoRuntimeBlock(RuntimeWorkflowModel owner,
                                  INotifyInitialized notifyInitialized,
                                  Guid blockId,
                                  object designTimeBlockIdentifier,
                                  WorkflowScheduleModes scheduleMode,
                                  Guid scheduleInstance,
                                  ISympholightConfigurationInternal configuration,
                                  SympholightHardwareBase hardwareBase,
                                  IDevicesManager devicesManager,
                                  EngineCore engineCore,
                                  long startTime,
                                  IPlatformFeatures platformFeatures,
                                  IShowFileManager showFileManager,
                                  RuntimeContent runtimeContent)
    : base(owner, notifyInitialized, WLM.K, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null)
    {
        this.configuration = configuration;
        this.devicesManager = devicesManager;
        this.engineCore = engineCore;
        this.startTime = startTime;
        this.platformFeatures = platformFeatures;
        this.showFileManager = showFileManager;
        this.runtimeContent = runtimeContent;
        this.systemNamePort = GetPort((DataPortDescriptor<string, string>)WLM.adl);
        // The licence and version ports are written once in this constructor and never again, so
        // they stay local instead of becoming fields.
        RuntimeDataPort<string> licensePort = GetPort((DataPortDescriptor<string, string>)WLM.D);
        RuntimeDataPort<string> versionPort = GetPort((DataPortDescriptor<string, string>)WLM.M);
        this.platformPort = GetPort((DataPortDescriptor<string, string>)WLM.S);
        this.mutedPort = GetPort((DataPortDescriptor<bool, bool>)WLM.adm);
        this.fpsPort = GetPort((DataPortDescriptor<double, double>)WLM.adn);
        this.uptimePort = GetPort((DataPortDescriptor<long, long>)WLM.ado);
        this.cpuLoadPort = GetPort((DataPortDescriptor<double, double>)WLM.adp);
        this.memoryUsagePort = GetPort((DataPortDescriptor<double, double>)WLM.adq);
        this.ipAddressesPort = GetPort((DataPortDescriptor<string, string>)WLM.O);
        this.showNamePort = GetPort((DataPortDescriptor<string, string>)WLM.J);
        this.lastSavePort = GetPort((DataPortDescriptor<string, string>)WLM.F);
        this.devicesCountPort = GetPort((DataPortDescriptor<long, long>)WLM.adr);
        this.liveDevicesCountPort = GetPort((DataPortDescriptor<long, long>)WLM.ads);
        this.missingDevicesCountPort = GetPort((DataPortDescriptor<long, long>)WLM.adt);
        this.sequencesCountPort = GetPort((DataPortDescriptor<long, long>)WLM.adu);
        this.runningSequencesCountPort = GetPort((DataPortDescriptor<long, long>)WLM.adv);
        this.removedDeviceNamePort = GetPort((DataPortDescriptor<string, string>)WLM.N);
        this.addedDeviceNamePort = GetPort((DataPortDescriptor<string, string>)WLM.V);
        this.isMasterNodePort = GetPort((DataPortDescriptor<bool, bool>)WLM.adw);
        this.isBackupNodePort = GetPort((DataPortDescriptor<bool, bool>)WLM.adx);
        // The handler ignores the property name and recomputes all three of its ports, so calling
        // it with an empty name seeds them with the current configuration.
        this.configuration.PropertyChanged += this.OnConfigPropertyChanged;
        this.OnConfigPropertyChanged(this.configuration, new PropertyChangedEventArgs(string.Empty));

        this.license = LicenseManager.GetLicense();
        this.license.M += this.OnLicenseLevelChanged;
        // Old and new values are both the current level, which makes the first call fill the
        // platform port immediately.
        this.OnLicenseLevelChanged(this.license, new ValueChangedEventArgs<LicenseLevel>(this.license.LicenseLevel, this.license.LicenseLevel));

        this.devicesManager.IsMutedChanged += this.OnIsMutedChanged;
        this.OnIsMutedChanged(this.devicesManager, this.devicesManager.IsMuted);
        // Device counts are rebuilt from the full interface list on every event, so after each
        // event they match the current list.
        this.devicesManager.InterfacesChanged += this.OnCountChanged;
        this.OnCountChanged(this.devicesManager, EventArgs.Empty);
        // Added and removed device names are not seeded and keep their default until the first
        // device event.
        this.devicesManager.LiveDeviceAdded += this.OnLiveDeviceAdded;
        this.devicesManager.LiveDeviceRemoved += this.OnLiveDeviceRemoved;
        // NetworkInfo.Changed is a static event. It keeps this block reachable until OnDestroy
        // removes the handler.
        NetworkInfo.Changed += this.OnAdapterChanged;
        this.OnAdapterChanged(this, EventArgs.Empty);
        // Hardware bases not listed here leave the licence port unset. Nexus maps to the
        // AriesNexus identifier.
        switch (hardwareBase)
        {
            case SympholightHardwareBase.Geminus:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.Geminus));
                break;
            case SympholightHardwareBase.Aries:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.Aries));
                break;
            case SympholightHardwareBase.Lyra:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.Lyra));
                break;
            case SympholightHardwareBase.Nexus:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.AriesNexus));
                break;
            case SympholightHardwareBase.Pulsar:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.Pulsar));
                break;
            case SympholightHardwareBase.Helion:
                licensePort.SetValueFromOwner(this, Torverex.Contracts.Internal.Licensing.LicenseConstants.GetLicenseLabel(Torverex.Contracts.Internal.Licensing.LicenseIdentifier.Helion));
                break;
        }
        // The executing assembly must carry ApplicationServiceReleaseVersionNumberAttribute,
        // because element [0] is read without a length check. Its service release number is passed
        // to ToVersionString along with the assembly version.
        versionPort.SetValueFromOwner(this, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToVersionString((System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), false)[0] as ApplicationServiceReleaseVersionNumberAttribute).ServiceReleaseNumber));
    }

    protected override void OnDestroy()
    {
        this.configuration.PropertyChanged -= this.OnConfigPropertyChanged;
        this.license.M -= this.OnLicenseLevelChanged;
        this.devicesManager.IsMutedChanged -= this.OnIsMutedChanged;
        this.devicesManager.InterfacesChanged -= this.OnCountChanged;
        this.devicesManager.LiveDeviceAdded -= this.OnLiveDeviceAdded;
        this.devicesManager.LiveDeviceRemoved -= this.OnLiveDeviceRemoved;
        NetworkInfo.Changed -= this.OnAdapterChanged;
        base.OnDestroy();
    }

    /// <summary>
    /// Does no work when triggered, because every output is pushed by the event handlers and the
    /// timer.
    /// </summary>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
        waitingForBlocks = null;
        return true; // Executed without problems
    }

    protected override void OnTimerElapsed(long eventTimeInMicros)
    {
        base.OnTimerElapsed(eventTimeInMicros);
        // The strict comparison limits updates to one per second of event time. With
        // lastUpdateTime at 3,000,000, an event at 3,800,000 is skipped and one at 4,000,001
        // updates.
        if (this.lastUpdateTime < eventTimeInMicros - 1000000L)
        {
            this.lastUpdateTime = eventTimeInMicros;
            this.fpsPort.SetValueFromOwner(this, Math.Round(this.engineCore.Fps, 2));
            // Integer division gives whole seconds, so 2,999,999 µs shows as 2.
            this.uptimePort.SetValueFromOwner(this, (HighResolutionCounter.Microseconds - this.startTime) / 1000000L);
            // The load is scaled by one hundredth and rounded to four places, so 37.5 becomes
            // 0.375.
            this.cpuLoadPort.SetValueFromOwner(this, Math.Round(this.platformFeatures.GetProcessorLoad() / 100d, 4));
            uint totalMemory = this.platformFeatures.GetTotalMemory();
            // A total of zero would make the ratio divide by zero. In that case the port keeps its
            // previous value.
            if (totalMemory != 0)
            {
                // Used memory as a fraction of total. With a total of 8000 and 2000 free, this
                // gives 0.75.
                this.memoryUsagePort.SetValueFromOwner(this, Math.Round((totalMemory - this.platformFeatures.GetFreeMemory()) / (double)totalMemory, 4));
            }
            if (this.showFileManager.ShowName != this.showNamePort.CurrentValue)
            {
                this.showNamePort.SetValueFromOwner(this, this.showFileManager.ShowName);
            }
            // Uses a fixed invariant format. The invalid-date sentinel becomes an empty string, so
            // the port is cleared when there is no real save time.
            string lastSave = this.showFileManager.ShowSaveTimestamp != SympholightCore.ShowManagement.Persistence.ShowFileManager.InvalidSaveDate ? this.showFileManager.ShowSaveTimestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
            if (lastSave != this.lastSavePort.CurrentValue)
            {
                this.lastSavePort.SetValueFromOwner(this, this.showFileManager.ShowSaveTimestamp != SympholightCore.ShowManagement.Persistence.ShowFileManager.InvalidSaveDate ? this.showFileManager.ShowSaveTimestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty);
            }
            // Each returned instance is released inside the loop after its playback state has been
            // read.
            List<RuntimeContentObject> sequences = this.runtimeContent.GetAllInstances(Sequence.Class);
            int runningCount = 0;
            for (int i = 0; i < sequences.Count; i++)
            {
                RuntimeContentObject sequence = sequences[i];
                // Any playback state other than Stopped counts as running.
                if (sequence.GetPropertyValue(Sequence.PropertyPlaybackState) != PlaybackState.Stopped)
                {
                    runningCount++;
                }
                sequence.Release();
            }
            // Counts are written only when they differ from the port's current value, which avoids
            // a port update every second.
            if (sequences.Count != this.sequencesCountPort.CurrentValue)
            {
                this.sequencesCountPort.SetValueFromOwner(this, sequences.Count);
            }
            if (runningCount != this.runningSequencesCountPort.CurrentValue)
            {
                this.runningSequencesCountPort.SetValueFromOwner(this, runningCount);
            }
        }
    }

    private void OnConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A null name stays null. The placeholders are replaced by the current user and machine
        // name, so "Stage-%MACHINENAME%" on machine PC1 becomes "Stage-PC1".
        this.systemNamePort.SetValueFromOwner(this, this.configuration.Name?.Replace("%USERNAME%", Environment.UserName).Replace("%MACHINENAME%", Environment.MachineName));
        // With backup disabled both role ports are false. With it enabled, exactly one of them is
        // true, chosen by IsBackupMaster.
        this.isMasterNodePort.SetValueFromOwner(this, this.configuration.IsBackupEnabled && this.configuration.IsBackupMaster);
        this.isBackupNodePort.SetValueFromOwner(this, this.configuration.IsBackupEnabled && !this.configuration.IsBackupMaster);
    }

    private void OnLicenseLevelChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<LicenseLevel> e)
    {
        // License levels not listed here leave the platform port holding its previous text.
        switch (e.NewValue)
        {
            case LicenseLevel.Demo:
                this.platformPort.SetValueFromOwner(this, "Demo");
                break;
            case LicenseLevel.Licensed:
                this.platformPort.SetValueFromOwner(this, "Review");
                break;
            case LicenseLevel.LicensedToPlay:
                this.platformPort.SetValueFromOwner(this, "Runtime");
                break;
            case LicenseLevel.LicensedToDistribute:
                this.platformPort.SetValueFromOwner(this, "LTD");
                break;
            case LicenseLevel.StudentLicensed:
                this.platformPort.SetValueFromOwner(this, "SC-Edu");
                break;
        }
    }

    private void OnIsMutedChanged(object sender, bool isMuted)
    {
        this.mutedPort.SetValueFromOwner(this, isMuted);
    }

    private void OnCountChanged(object sender, EventArgs e)
    {
        IManagedInterface[] interfaces = this.devicesManager.GetInterfaces();
        int deviceCount = 0, liveCount = 0;
        for (int i = 0; i < interfaces.Length; i++)
        {
            // Only interfaces with a system device count at all. Live devices count only among
            // those. For example, three interfaces with a system device, two of which are live,
            // plus one interface with only a live device, give 3 devices, 2 live and 1 missing.
            if (interfaces[i].SystemDevice != null)
            {
                deviceCount++;
                if (interfaces[i].LiveDevice != null)
                {
                    liveCount++;
                }
            }
        }
        this.devicesCountPort.SetValueFromOwner(this, deviceCount);
        this.liveDevicesCountPort.SetValueFromOwner(this, liveCount);
        this.missingDevicesCountPort.SetValueFromOwner(this, deviceCount - liveCount);
    }

    private void OnLiveDeviceAdded(object sender, ValueEventArgs<ILiveDevice> e)
    {
        this.addedDeviceNamePort.SetValueFromOwner(this, e.Value.Name);
    }

    private void OnLiveDeviceRemoved(object sender, ValueEventArgs<ILiveDevice> e)
    {
        this.removedDeviceNamePort.SetValueFromOwner(this, e.Value.Name);
    }

    private void OnAdapterChanged(object sender, EventArgs e)
    {
        List<string> addresses = new List<string>();
        // Only the first address of each IPv4 pair is published.
        foreach (AdapterInfo adapter in NetworkInfo.Adapters)
        {
            foreach ((System.Net.IPAddress, System.Net.IPAddress) address in adapter.Ipv4Addresses)
            {
                addresses.Add(address.Item1.ToString());
            }
        }
        // Aggregate throws on an empty list, so the empty case is handled separately. Otherwise
        // the addresses are joined in adapter order as "A - B - C".
        this.ipAddressesPort.SetValueFromOwner(this, addresses.Count > 0 ? addresses.Aggregate((left, right) => left + " - " + right) : string.Empty);
    }
}

internal sealed class SystemInfoRuntimeBlockFactory : RuntimeBlockFactory
{
    private readonly ISympholightConfigurationInternal configuration;
    private readonly SympholightHardwareBase hardwareBase;
    private readonly IDevicesManager devicesManager;
    private readonly EngineCore engineCore;
    private readonly long startTime;
    private readonly IPlatformFeatures platformFeatures;
    private readonly IShowFileManager showFileManager;
    private readonly RuntimeContent runtimeContent;
    public SystemInfoRuntimeBlockFactory(ISympholightConfigurationInternal configuration, SympholightHardwareBase hardwareBase, IDevicesManager devicesManager, EngineCore engineCore, IPlatformFeatures platformFeatures, IShowFileManager showFileManager, RuntimeContent runtimeContent)
    : base(WLM.K)
    {
        this.configuration = configuration;
        this.hardwareBase = hardwareBase;
        this.devicesManager = devicesManager;
        this.engineCore = engineCore;
        // Every block created by this factory measures uptime from this single reading.
        this.startTime = HighResolutionCounter.Microseconds;
        this.platformFeatures = platformFeatures;
        this.showFileManager = showFileManager;
        this.runtimeContent = runtimeContent;
    }

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    {
        return new SystemInfoRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, configuration, hardwareBase, devicesManager, engineCore, startTime, platformFeatures, showFileManager, runtimeContent);
    }
}
