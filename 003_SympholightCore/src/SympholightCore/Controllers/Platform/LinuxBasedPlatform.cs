namespace SympholightCore.Controllers.Platform
{
    using System;
    using Torverex.Base;
    using Torverex.Contracts.Internal;
    using Torverex.Base.Protection.Pic;
    using Torverex.Base.Utils;
    using Torverex.Devices.ENet.Management;
    using Torverex.Devices.ENet.Protocol;
    using log4net;
    using System.Diagnostics;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using Timer = System.Timers.Timer;

    /// <summary>
    ///     Provides access to device specific platform features and powerups.
    /// </summary>
    internal sealed class LinuxBasedPlatform : PlatformBase, IPlatformFeatures, IDisposable
    {
        /// <summary>
        /// Marker of a valid boot record, also used as reset request value.
        /// </summary>
        private const int BootRecordSignature = 1702191941;

        /// <summary>
        /// Holds the record read at start, or a fresh one when the stored signature does not match.
        /// Every write to the boot record marshals this object, so any change to it persists on the
        /// next write.
        /// </summary>
        private readonly BootInformation bootInformation;
        private readonly String configurationFilePath;
        private readonly Timer deviceStatisticsTimer;
        /// <summary>
        /// Device minutes as stored at startup. Uptime in this run is added to this baseline, so it
        /// must never be updated after the constructor.
        /// </summary>
        private readonly uint deviceMinutes;
        /// <summary>
        /// Duty minutes as stored at startup; it serves as the baseline for the accumulated duty
        /// time in the same way.
        /// </summary>
        private readonly uint dutyMinutes;
        private readonly Timer processorLoadTimer;
        /// <summary>
        /// This array and the next one are used in turn: each /proc/stat sample is parsed into one
        /// while the other still holds the previous sample. With -1 in every slot, the first delta
        /// is taken against a sum of -3 busy and -4 total, so the first result is roughly the
        /// average since boot.
        /// </summary>
        private readonly double[] cpuStatNow = new [] { -1.0, -1.0, -1.0, -1.0 }; // must be initialized with negative number
        private readonly double[] cpuStatPrev = new [] { -1.0, -1.0, -1.0, -1.0 }; // must be initialized with negative number
        private readonly ILog log = LogManager.GetLogger(typeof(LinuxBasedPlatform));
        private readonly PicDriver picDriver = IoC.Get<PicDriver>();

        /// <summary>
        /// Points at whichever of the two sample arrays receives the next parse. It swaps after
        /// every calculation.
        /// </summary>
        private double[] cpuStat;
        /// <summary>
        /// Microseconds of duty time in this run. It grows only in whole 30 s steps.
        /// </summary>
        private long accumulatedDutyTime;
        private NetworkSettingsGuard networkSettingsGuard;
        private NetworkInterfaceMonitor networkInterfaceMonitor;
        /// <summary>
        /// True only while detected settings are being applied. It stops ApplyNetworkSettings from
        /// overwriting the stored configuration and the boot record.
        /// </summary>
        private bool networkChanging;
        private INetworkPortSettings networkPort1Settings;
        /// <summary>
        /// Logs a parse error once, until parsing succeeds again.
        /// </summary>
        private bool monitorCpuLoadParsingErrorState = false;
        /// <summary>
        /// Logs the low-memory warning once, until free memory is back at 200 MB or more.
        /// </summary>
        private bool monitorMemoryState = false;
        private uint processorLoad;
        /// <summary>
        /// High resolution timestamp (microseconds) taken when the platform was started
        /// </summary>
        private readonly long powerCycleTimestamp = HighResolutionCounter.MicrosValue;
        private bool inErrorState;
        private bool dutyTime;

        /// <summary>
        /// The order matters. The boot record is read first, the network settings come next, and
        /// the baselines are captured before the record is changed. UpdateBootRecordNetwork needs
        /// NetworkPort1Settings to be non-null.
        /// </summary>
        public LinuxBasedPlatform(IPathHelper pathHelper)
        {
            this.processorLoadTimer = new Timer(1000);
            this.processorLoadTimer.Elapsed += this.TimerTick;
            this.cpuStat = this.cpuStatNow;

            // A null result from a missing or short record and a wrong signature both lead to a
            // fresh record with Flags 15.
            this.bootInformation = this.ReadBootRecord();
            if (this.bootInformation == null || this.bootInformation.Signature != BootRecordSignature)
            {
                this.bootInformation = new BootInformation() { Signature = BootRecordSignature, Flags = 15 };
            }

            // Load from file
            this.configurationFilePath = pathHelper.GetPath(RootPathKind.Configuration, VersionedPath.Version, "platform.config");

            // Any failure while reading or parsing platform.config is swallowed. The settings then
            // stay null and fall back to automatic addressing below.
            try
            {
                if (File.Exists(this.configurationFilePath))
                {
                    using (FileStream configurationFileStream = new FileInfo(this.configurationFilePath).OpenRead())
                    {
                        SymplCoreNetworkConfiguration symplConfig = SymplCoreNetworkConfiguration.FromXml(configurationFileStream);
                        // The guard does not exist yet, so this setter only stores the value.
                        this.NetworkPort1Settings = new NetworkPortSettings(symplConfig.Configuration,
                            new IpAddress(System.Net.IPAddress.Parse(symplConfig.IpAddress)),
                            new IpAddress(System.Net.IPAddress.Parse(symplConfig.SubnetMask)),
                            new IpAddress(System.Net.IPAddress.Parse(symplConfig.Gateway))
                            );
                    }
                }
            }
            catch (Exception)
            {
            }

            if (this.NetworkPort1Settings == null)
            {
                this.NetworkPort1Settings = new NetworkPortSettings(NetworkPortConfiguration.AutomaticIp, default(IpAddress), default(IpAddress), default(IpAddress));
            }


            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Capture the baselines before the timers start writing new totals into the record.
            this.deviceMinutes = this.bootInformation.DeviceMinutes;
            this.dutyMinutes = this.bootInformation.DutyMinutes;
            this.bootInformation.CommandData = 0;
            this.bootInformation.InitStage = 0;
            // Clears bit 31, the bit TriggerUpdate sets, so an update request does not survive a
            // normal start.
            this.bootInformation.Flags &= 0x7FFFFFFF;
            // The version parts are truncated to fit the record: major and minor keep their low 8
            // bits, build its low 16 bits.
            this.bootInformation.VersionMajor = (byte)version.Major;
            this.bootInformation.VersionMinor = (byte)version.Minor;
            this.bootInformation.VersionBuild = (ushort)version.Build;

            // Persists the cleared fields and the current network settings immediately.
            this.UpdateBootRecordNetwork();

            // Only returns the cached load, which is still 0 at this point. The first real value
            // comes from the first load-timer tick after one second.
            this.GetProcessorLoad();

            this.deviceStatisticsTimer = new Timer(30000);
            this.deviceStatisticsTimer.Elapsed += this.DutyTimerTick;
            this.deviceStatisticsTimer.Start();

            this.processorLoadTimer.Start();
        }

        #region IDisposable Members

        /// <summary>
        /// Stops the timers before disposing them so no further tick runs against this instance.
        /// The network guard and monitor are released by ShutdownNetwork, not here.
        /// </summary>
        public void Dispose()
        {
            this.deviceStatisticsTimer.Stop();
            this.processorLoadTimer.Stop();
            this.deviceStatisticsTimer.Dispose();
            this.processorLoadTimer.Dispose();
        }

        #endregion

        #region IPlatformController Members

        public bool CanRestart
        {
            get { return true; }
        }

        public bool CanReset
        {
            get { return true; }
        }

        public bool CanTriggerUpdate
        {
            get { return true; }
        }

        public bool CanSetDateTime
        {
            get { return true; }
        }

        public bool CanGetProcessorSpeed
        {
            get { return true; }
        }

        public bool CanGetProcessorCores
        {
            get { return true; }
        }

        public bool CanGetProcessorLoad
        {
            get { return true; }
        }

        public bool CanGetMemoryTotal
        {
            get { return true; }
        }

        public bool CanGetMemoryFree
        {
            get { return true; }
        }

        public bool CanGetPerformanceIndex
        {
            get { return true; }
        }

        public bool CanAccessDeviceStatistics
        {
            get { return true; }
        }

        public bool IsInErrorState
        {
            get
            {
                return this.inErrorState;
            }
            private set
            {
                this.inErrorState = value;
            }
        }

        /// <summary>
        /// Every assignment is also pushed to the guard once it exists, so the guard always
        /// compares against the current settings.
        /// </summary>
        public INetworkPortSettings NetworkPort1Settings
        {
            get { return this.networkPort1Settings; }
            private set
            {
                this.networkPort1Settings = value;
                if (this.networkSettingsGuard != null)
                {
                    this.networkSettingsGuard.Settings = value;
                }
            }
        }

        public INetworkPortSettings NetworkPort2Settings
        {
            get { return null; }
        }

        public string ThirdPartyLicensesDocumentPath
        {
            get
            {
                return "/usr/darthvader/3rdPartyLicenses.html";
            }
        }

        /// <summary>
        /// This setter and the next two write the boot record only when the value changes. The duty
        /// timer therefore writes at most about once a minute per field.
        /// </summary>
        public uint DeviceMinutes
        {
            get { return this.bootInformation.DeviceMinutes; }
            set
            {
                if (this.bootInformation.DeviceMinutes != value)
                {
                    this.bootInformation.DeviceMinutes = value;
                    this.UpdateBootRecordNetwork();
                }
            }
        }

        public uint DeviceDutyMinutes
        {
            get { return this.bootInformation.DutyMinutes; }
            set
            {
                if (this.bootInformation.DutyMinutes != value)
                {
                    this.bootInformation.DutyMinutes = value;
                    this.UpdateBootRecordNetwork();
                }
            }
        }

        public ushort PowerCycles
        {
            get { return this.bootInformation.PowerCycles; }
            set
            {
                if (this.bootInformation.PowerCycles != value)
                {
                    this.bootInformation.PowerCycles = value;
                    this.UpdateBootRecordNetwork();
                }
            }
        }

        public bool IsDutyTime
        {
            get
            {
                return this.dutyTime;
            }
            set
            {
                this.dutyTime = value;
            }
        }

        #region PlatformBase Members

        NetworkInterfaceMonitor PlatformBase.NetworkPort1Monitor
        {
            get { return this.networkInterfaceMonitor; }
        }

        NetworkInterfaceMonitor PlatformBase.NetworkPort2Monitor
        {
            get { return null; }
        }

        /// <summary>
        /// Called for settings detected on the interface. The flag keeps them from being persisted
        /// as the user configuration. It is reset only if ApplyNetworkSettings returns normally;
        /// that method catches its own file and process errors.
        /// </summary>
        void PlatformBase.ApplyDetectedNetworkSettings(INetworkPortSettings networkPort1Settings, INetworkPortSettings networkPort2Settings)
        {
            this.networkChanging = true;
            this.ApplyNetworkSettings(networkPort1Settings, networkPort2Settings);
            this.networkChanging = false;
        }

        #endregion

        /// <summary>
        /// Reads hardware id of the device. If no valid id is stored, a new one is generated and stored.
        /// </summary>
        /// <returns></returns>
        public Guid? ReadHardwareId()
        {
            byte[] serializedIdentifier;
            byte[] hardwareIdLower = this.picDriver.ReadEeprom(PicMemoryBank.UserGeneral05);
            byte[] hardwareIdUpper = this.picDriver.ReadEeprom(PicMemoryBank.UserGeneral06);

            if (hardwareIdLower != null && hardwareIdLower.Length == 8 && hardwareIdUpper != null && hardwareIdUpper.Length == 8)
            {
                serializedIdentifier = new byte[16];
                Buffer.BlockCopy(hardwareIdLower, 0, serializedIdentifier, 0, 8);
                Buffer.BlockCopy(hardwareIdUpper, 0, serializedIdentifier, 8, 8);
                // An all-0xFF pattern is the same in any byte order, so it can be compared
                // directly to the Guid built from max values.
                Guid potentialGuid = new Guid(serializedIdentifier);
                // Condition for device to have wrongly initialized identifier is 0xFFFFFFFF_FFFFFFFF_FFFFFFFF_FFFFFFFF
                Guid wrongIdentifier = new Guid(uint.MaxValue, ushort.MaxValue, ushort.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue, Byte.MaxValue);
                if (!potentialGuid.Equals(wrongIdentifier))
                {
                    return potentialGuid;
                }
            }

            Guid writeHardwareIdentifier = Guid.NewGuid();
            serializedIdentifier = writeHardwareIdentifier.ToByteArray();
            hardwareIdLower = new byte[8];
            hardwareIdUpper = new byte[8];
            Buffer.BlockCopy(serializedIdentifier, 0, hardwareIdLower, 0, 8);
            Buffer.BlockCopy(serializedIdentifier, 8, hardwareIdUpper, 0, 8);
            this.picDriver.WriteEeprom(PicMemoryBank.UserGeneral05, hardwareIdLower);
            // The pause between the two bank writes is needed; without it the second write is
            // sometimes not stored.
            Thread.Sleep(20); // wait - sometimes the second write does not get stored otherwise
            this.picDriver.WriteEeprom(PicMemoryBank.UserGeneral06, hardwareIdUpper);
            return writeHardwareIdentifier;
        }
        /// <summary>
        /// Restarts device.
        /// </summary>
        public void Restart()
        {
            // restart via sysrq emulation - more gracefull than just hard restart via OMAP reset command to PIC
            using (FileStream reboot = new FileInfo("/proc/sysrq-trigger").OpenWrite())
            {
                // Writing 'b' to sysrq-trigger reboots at once, with no sync or unmount. Anything
                // that must persist has to be written before this call.
                reboot.WriteByte(Encoding.ASCII.GetBytes("b")[0]);
            }
        }

        /// <summary>
        /// Resets device to factory settings.
        /// </summary>
        public void Reset()
        {
            // The signature value in InitStage is the reset request. It must be written before the
            // restart or the request is lost.
            this.bootInformation.InitStage = BootRecordSignature;
            this.WriteBootRecord(this.bootInformation);
            this.Restart();
        }

        /// <summary>
        /// Checks for update.
        /// </summary>
        /// <returns>
        /// <c>true</c> if new update discovered and can be started.
        /// </returns>
        public bool CheckForUpdate()
        {
            // Available from firmware (we need not actively check for updates on Linux platform)
            return true;
        }

        /// <summary>
        /// Triggers the update process.
        /// </summary>
        public void TriggerUpdate()
        {
            // Bit 31 is the update request. The constructor clears it on the next normal start.
            this.bootInformation.Flags |= 0x80000000;
            this.WriteBootRecord(this.bootInformation);
            this.Restart();
        }
        /// <summary>
        /// Sets the date time information on the device.
        /// </summary>
        /// <param name="dateTime"></param>
        public void SetDateTime(DateTime dateTime)
        {
            // Set new system time
            Process setSystemTime = System.Diagnostics.Process.Start("date", String.Format("--set={0}-{1}-{2}T{3}:{4}:{5}Z",
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute,
                dateTime.Second));
            // Waits for the clock to be set before the X service is restarted.
            if (setSystemTime != null) setSystemTime.WaitForExit();

            // Workaround for platform time-issues: after system-time jump, X-server/clients might get 
            // wrong/invalid system time - causing ALL further timeouts to behave like negative, i.e. cannot
            // be waited.

            // Briefly restarting X-server syncs up Xserver/client-library and kernel timer facilities,
            // and all timeouts behave normally again
            System.Diagnostics.Process.Start("systemctl", "restart xsymplight.service");
        }

        public bool SynchronizeTimeWithNtpServer(String ntpServer)
        {
            // Rejects empty or malformed host names before they are appended to the ntpd command
            // line.
            if (Uri.CheckHostName(ntpServer) == UriHostNameType.Unknown)
            {
                return false;
            }

            // Sync system time with NTP server - does require that system time is at least somewhere near true time, because of cert-issue dates
            Process m_syncSystemTime = System.Diagnostics.Process.Start("ntpd", "-q -p "+ntpServer);
            if (m_syncSystemTime != null)
            {

                m_syncSystemTime.WaitForExit();

                // Workaround for platform time-issues, see SetDateTime-method
                System.Diagnostics.Process.Start("systemctl", "restart xsymplight.service");

                // Only exit code 0 counts as a successful sync. The X service restart is not
                // waited for.
                return m_syncSystemTime.ExitCode == 0;
            }

            return false;

        }

        /// <summary>
        /// Applies networking and communication settings and restarts the network service for change to take effect.
        /// </summary>
        /// <param name="networkPort1Settings"></param>
        /// <param name="networkPort2Settings"></param>
        public void ApplyNetworkSettings(INetworkPortSettings networkPort1Settings, INetworkPortSettings networkPort2Settings)
        {
            // The Empty instance means "no change", which is different from null. Null is treated
            // as a request for automatic addressing.
            if (networkPort1Settings == NetworkPortSettings.Empty)
            {
                return;
            }

            if(networkPort1Settings == null)
            {
                networkPort1Settings = new NetworkPortSettings(NetworkPortConfiguration.AutomaticIp, default(IpAddress), default(IpAddress), default(IpAddress));
            }

            NetworkPortConfiguration networkConfiguration = networkPort1Settings.Configuration;
            // Static mode with a zero address or mask is downgraded to Manual, and Manual writes
            // DHCP below. The stored XML records the downgraded mode, while NetworkPort1Settings
            // keeps the caller's object.
            if(networkConfiguration == NetworkPortConfiguration.Static)
            {
                if(networkPort1Settings.IpAddress.Address == 0 || networkPort1Settings.SubnetMask.Address == 0)
                {
                    // Can't run static, fallback to manual
                    networkConfiguration = NetworkPortConfiguration.Manual;
                }
            }

            SymplCoreNetworkConfiguration cfg = new SymplCoreNetworkConfiguration() {
                Configuration = networkConfiguration,
                IpAddress = networkPort1Settings.IpAddress.ManagedAddress.ToString(),
                SubnetMask = networkPort1Settings.SubnetMask.ManagedAddress.ToString(),
                Gateway = networkPort1Settings.Gateway.ManagedAddress.ToString()
            };

            // push configuration to systemd network service conf file
            try
            {
                // Writes the networkd file for eth0 and replaces any existing file.
                String cfgPath = "/netconf/network/";
                if (!Directory.Exists(cfgPath))
                {
                    Directory.CreateDirectory(cfgPath);
                }
                using (System.IO.FileStream serviceFileStream = new System.IO.FileStream(System.IO.Path.Combine(cfgPath, "01-default-active.network"), FileMode.Create, FileAccess.Write))
                using (System.IO.StreamWriter serviceWriter = new StreamWriter(serviceFileStream))
                {
                    serviceWriter.WriteLine("[Match]");
                    serviceWriter.WriteLine("Name=eth0");
                    serviceWriter.WriteLine();
                    serviceWriter.WriteLine("[Network]");
                    switch (networkConfiguration)
                    {
                        case NetworkPortConfiguration.AutomaticIp:
                            serviceWriter.WriteLine("DHCP=ipv4");
                            serviceWriter.WriteLine();
                            serviceWriter.WriteLine("[DHCP]");
                            serviceWriter.WriteLine("ClientIdentifier=mac");
                            break;
                        case NetworkPortConfiguration.Manual:
                            serviceWriter.WriteLine("DHCP=ipv4");
                            serviceWriter.WriteLine();
                            serviceWriter.WriteLine("[DHCP]");
                            serviceWriter.WriteLine("ClientIdentifier=mac");
                            break;
                        case NetworkPortConfiguration.Static:
                            // Force DHCP off in static mode
                            serviceWriter.WriteLine("DHCP=no");
                            // Counts the leading one bits of the mask from bit 31 down and stops
                            // at the first zero. For example, 0xFFFFFF00 gives 24. Results below 8
                            // are raised to 8.
                            int subnetMaskBits = 0;
                            uint subnetMask = networkPort1Settings.SubnetMask.Address;
                            for (int bit = 31; bit >= 0; bit--)
                            {
                                if ((subnetMask & (1u << bit)) == 0)
                                {
                                    break;
                                }
                                subnetMaskBits++;
                            }
                            if (subnetMaskBits < 8)
                            {
                                subnetMaskBits = 8;
                            }
                            serviceWriter.WriteLine("Address=" + networkPort1Settings.IpAddress.ManagedAddress?.ToString() + "/" + subnetMaskBits.ToString());
                            // With no gateway, the device's own address is written as the gateway.
                            if (networkPort1Settings.Gateway.Address != 0)
                            {
                                serviceWriter.WriteLine("Gateway=" + networkPort1Settings.Gateway.ManagedAddress?.ToString());
                            }
                            else
                            {
                                serviceWriter.WriteLine("Gateway=" + networkPort1Settings.IpAddress.ManagedAddress?.ToString());
                            }
                            break;
                    }
                
                    serviceWriter.WriteLine();
                }

                // if this was caused by a detected network change - do not write config
                if (!this.networkChanging)
                {
                    // This overwrites platform.config.
                    using (Stream eventsConfigurationFile = new FileStream(this.configurationFilePath, FileMode.Create, FileAccess.Write))
                    {
                        cfg.SaveToXml(eventsConfigurationFile);
                    }
                    this.NetworkPort1Settings = networkPort1Settings;
                }

                // The monitor is switched off before networkd restarts, presumably so the restart
                // is not reported as an interface change. Nothing shown here switches it back on.
                if (this.networkInterfaceMonitor != null)
                {
                    this.networkInterfaceMonitor.IsActive = false;
                }
                // The restart is started but not waited for.
                System.Diagnostics.Process.Start("systemctl", "restart systemd-networkd.service");

                if (!this.networkChanging)
                {
                    this.UpdateBootRecordNetwork();
                }
            }
            catch (Exception ex)
            {
                this.log.Error($"LinuxBasedPlatform->ApplyNetworkSettings: Error while saving network config file: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Stores the network settings without applying them to the network service.
        /// </summary>
        /// <param name="networkPort1Settings"></param>
        /// <param name="networkPort2Settings"></param>
        public void SaveNetworkSettings(INetworkPortSettings networkPort1Settings, INetworkPortSettings networkPort2Settings)
        {
            if (networkPort1Settings == NetworkPortSettings.Empty)
            {
                return;
            }

            if (networkPort1Settings == null)
            {
                networkPort1Settings = new NetworkPortSettings(NetworkPortConfiguration.AutomaticIp, default(IpAddress), default(IpAddress), default(IpAddress));
            }

            NetworkPortConfiguration networkConfiguration = networkPort1Settings.Configuration;
            if (networkConfiguration == NetworkPortConfiguration.Static)
            {
                if (networkPort1Settings.IpAddress.Address == 0 || networkPort1Settings.SubnetMask.Address == 0)
                {
                    networkConfiguration = NetworkPortConfiguration.Manual;
                }
            }

            SymplCoreNetworkConfiguration cfg = new SymplCoreNetworkConfiguration() {
                Configuration = networkConfiguration,
                IpAddress = networkPort1Settings.IpAddress.ManagedAddress.ToString(),
                SubnetMask = networkPort1Settings.SubnetMask.ManagedAddress.ToString(),
                Gateway = networkPort1Settings.Gateway.ManagedAddress.ToString()
            };

            try
            {
                using (Stream configurationFile = new FileStream(this.configurationFilePath, FileMode.Create, FileAccess.Write))
                {
                    cfg.SaveToXml(configurationFile);
                }
                this.NetworkPort1Settings = networkPort1Settings;
                this.UpdateBootRecordNetwork();
            }
            catch (Exception ex)
            {
                this.log.Error($"LinuxBasedPlatform->SaveNetworkSettings: Error while saving network config file: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Initializes monitoring of the network interface and applies the current network configuration
        /// </summary>

        public void InitializeNetworkSettings()
        {
            // Only an interface named eth0 gets a monitor and a guard. Without one, both stay null
            // and the settings are still applied.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            for (int index = 0; index < networkInterfaces.Length; index++)
            {
                if (networkInterfaces[index].Name == "eth0")
                {
                    this.networkInterfaceMonitor = new NetworkInterfaceMonitor(networkInterfaces[index]);
                    this.networkSettingsGuard = new NetworkSettingsGuard(this, networkInterfaces[index], 1);
                }
            }

            // Applies the stored settings before the guard is switched on, so the guard starts
            // from the applied state.
            this.ApplyNetworkSettings(this.NetworkPort1Settings, this.NetworkPort2Settings);

            if (this.networkSettingsGuard != null)
            {
                this.networkSettingsGuard.Settings = this.NetworkPort1Settings;
                this.networkSettingsGuard.IsActive = true;
            }
        }


        /// <summary>
        /// Shuts the network down.
        /// </summary>
        public void ShutdownNetwork()
        {
            if (this.networkSettingsGuard != null)
            {
                this.networkSettingsGuard.Dispose();
                this.networkSettingsGuard = null;
            }

            if (this.networkInterfaceMonitor != null)
            {
                this.networkInterfaceMonitor.Dispose();
                this.networkInterfaceMonitor = null;
            }
        }

        /// <summary>
        /// Visualizes error state of the device.
        /// </summary>
        /// <param name="doVisualize"></param>
        public void VisualizeError(bool doVisualize = true)
        {
            this.IsInErrorState = doVisualize;
            System.Diagnostics.Process.Start("/usr/bin/status-led", doVisualize ? "error on" : "error off");
        }


        public void VisualizeSympholightCooperation(bool isActive)
        {
            CooperationIndicator.Instance.Show(isActive);
        }

        /// <summary>
        /// Gets the processor speed.
        /// </summary>
        /// <returns>Speed of the processor in MHz.</returns>
        public uint GetProcessorSpeedMHz()
        {
            // Initial value for case where reading the value from file system fails
            uint returnValue = 1; // in MHz !

            // The single line is parsed as an integer and divided by 1000000. A read or parse failure
            // throws; the initial value is used only when the file is empty.
            StreamReader reader = File.OpenText("/sys/kernel/debug/clk/arm_source_clk/clk_rate");
            String line = reader.ReadLine(); // Single line text file!
            reader.Close();

            if (line != null)
            {
                returnValue = uint.Parse(line) / 1000000;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the processor load.
        /// </summary>
        /// <returns>Magnitude of the processor utilization.</returns>
        /// <remarks>Processor utilization magnitude must have range 0-100, i.e. percentage.</remarks>
        public uint GetProcessorLoad()
        {
            return this.processorLoad;
        }

        /// <summary>
        /// Gets the number of processor cores.
        /// </summary>
        /// <returns>Number of processor cores cores.</returns>
        public uint GetProcessorCores()
        {
            uint returnValue = 1;

            StreamReader reader2 = File.OpenText("/sys/devices/system/cpu/present");
            String line2 = reader2.ReadLine(); // Single line text file!
            reader2.Close();

            if (line2 != null)
            {
                // The file holds a range of core numbers, such as "0-3", and the last number plus
                // one is the core count (4). A single "0" has no second entry and makes the index
                // throw.
                returnValue = uint.Parse(line2.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries)[1]) + 1; // Two numbers present -> last one is number of cores - 1!
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the total size of the memory.
        /// </summary>
        /// <returns>Total size of the memory in MB.</returns>
        public uint GetTotalMemory()
        {
            // Initial value for case where reading the value from file system fails
            uint returnValue = 1;

            // The first meminfo line is expected to be MemTotal. The number is taken between the
            // last ':' and "kB" and converted from kB to MB by integer division. For example,
            // 515000 kB gives 502.
            StreamReader reader = File.OpenText("/proc/meminfo");
            String line = reader.ReadLine(); // Single line text file!
            reader.Close();

            if (line != null)
            {
                // Really don't know if there's any practical limitation on the length of the output line from the memory info!
                int index = line.LastIndexOf(':') + 1;
                int length = line.LastIndexOf("kB", StringComparison.Ordinal) - 1 - index;

                returnValue = uint.Parse(line.Substring(index, length).Trim()) / 1024;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the size of the free memory.
        /// </summary>
        /// <returns>Size of the free memory in MB.</returns>
        public uint GetFreeMemory()
        {
            // Initial value for case where reading the value from file system fails
            uint returnValue = 1;

            // Uses the third meminfo line, not the first, with the same parsing as GetTotalMemory.
            StreamReader reader = File.OpenText("/proc/meminfo");
            reader.ReadLine(); // line 1
            reader.ReadLine(); // line 2
            String line2 = reader.ReadLine(); // Line 3 - the rest of the file information isn't important.
            reader.Close();

            if (line2 != null)
            {
                // Really don't know if there's any practical limitation on the length of the output line from the memory info!
                int index = line2.LastIndexOf(':') + 1;
                int length = line2.LastIndexOf("kB", StringComparison.Ordinal) - 1 - index;
                returnValue = uint.Parse(line2.Substring(index, length).Trim()) / 1024;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the performance index.
        /// </summary>
        /// <returns>Performance index of the device.</returns>
        /// <remarks>Increase in processor load will decrease the performance index and vice versa.</remarks>
        public uint GetPerformanceIndex()
        {
            uint load = this.GetProcessorLoad();
            if (load == 0)
            {
                // Raises a load of 0 to 1. The timer already keeps it at 1 or more.
                load++;
            }

            uint cores = this.GetProcessorCores();
            uint speed = this.GetProcessorSpeedMHz();
            uint freeMemory = this.GetFreeMemory();
            uint bandwith = cores * speed;

            uint penalty = 0;
            if (freeMemory < 200)
            {
                if (!this.monitorMemoryState)
                {
                    this.log.Warn("LinuxBasedPlatform->GetPerformanceIndex: Available memory is running low (" + freeMemory.ToString() + " MB).");
                    this.monitorMemoryState = true;
                }

                penalty = 200 - freeMemory;
            }
            else
            {
                this.monitorMemoryState = false;
            }

            // Divides before multiplying. A bandwidth below 100 therefore loses all of its load
            // reduction.
            uint loadReduced = bandwith - bandwith / 100 * load;
            return loadReduced > penalty ? loadReduced - penalty : 0;
        }

        /// <summary>
        /// Timers the tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arguments">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private void TimerTick(object sender, System.Timers.ElapsedEventArgs arguments)
        {
            uint newProcessorLoad = 1;

            StreamReader reader = File.OpenText("/proc/stat");
            // The first line of /proc/stat holds the totals over all cores.
            String line = reader.ReadLine(); // First readline should read first line consisting of sums of processes from all cores!
            reader.Close();

            if (line != null)
            {
                newProcessorLoad = this.ProcessCpuLoadReadLine(line);
            }

            // Make sure we don't return a processor load of 0.
            if (newProcessorLoad < 1)
            {
                newProcessorLoad = 1;
            }

            this.processorLoad = newProcessorLoad;
        }

        /// <summary>
        /// Timer which calculates duty minutes from elapsed minutes with factor at which the device was operating. Also refreshes up-time information
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DutyTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            long newTimestamp = HighResolutionCounter.MicrosValue;

            if (this.IsDutyTime)
            {
                // Simple calculation loses all time not perfectly aligned to timer ticks - accumulate
                this.accumulatedDutyTime += 30000000;
            }

            // Update new data to device virtual file hierarchy
            this.DeviceMinutes = this.deviceMinutes + (uint)(((newTimestamp - this.powerCycleTimestamp)) / 60000000L);
            // 30,000,000 µs per tick means two duty ticks add one duty minute.
            this.DeviceDutyMinutes = dutyMinutes + (uint)(this.accumulatedDutyTime / 60000000L);
        }


        /// <summary>
        /// Precesses the cpu load read line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>Cpu load.</returns>
        private uint ProcessCpuLoadReadLine(String line)
        {
            uint returnValue;

            var tempStringArray = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // TryParse writes into the current sample array even when it fails, so a bad line
            // leaves partly updated values for the delta.
            if (!(tempStringArray.Length > 3 &&
                double.TryParse(tempStringArray[1], out this.cpuStat[0]) && double.TryParse(tempStringArray[2], out this.cpuStat[1]) &&
                double.TryParse(tempStringArray[3], out this.cpuStat[2]) && double.TryParse(tempStringArray[4], out this.cpuStat[3])) &&
                this.monitorCpuLoadParsingErrorState == false)
            {
                this.log.Error("LinuxBasedPlatform->ProcessCpuLoadReadLine: Processor load parsing error!");
                this.monitorCpuLoadParsingErrorState = true;
            }
            else
            {
                this.monitorCpuLoadParsingErrorState = false;
            }

            if (this.cpuStat == this.cpuStatPrev)
            {
                // Avoid the cpu stat to read differently...
                returnValue = (uint)(
                    ((this.cpuStat[0] + this.cpuStat[1] + this.cpuStat[2]) - (this.cpuStatNow[0] + this.cpuStatNow[1] + this.cpuStatNow[2])) * 100.0 /
                    ((this.cpuStat[0] + this.cpuStat[1] + this.cpuStat[2] + this.cpuStat[3]) - (this.cpuStatNow[0] + this.cpuStatNow[1] + this.cpuStatNow[2] + this.cpuStatNow[3])));
                this.cpuStat = this.cpuStatNow;
            }
            else
            {
                // Avoid the cpu stat to read differently...
                returnValue = (uint)(
                    ((this.cpuStat[0] + this.cpuStat[1] + this.cpuStat[2]) - (this.cpuStatPrev[0] + this.cpuStatPrev[1] + this.cpuStatPrev[2])) * 100.0 /
                    ((this.cpuStat[0] + this.cpuStat[1] + this.cpuStat[2] + this.cpuStat[3]) - (this.cpuStatPrev[0] + this.cpuStatPrev[1] + this.cpuStatPrev[2] + this.cpuStatPrev[3])));
                this.cpuStat = this.cpuStatPrev;
            }

            return returnValue;
        }

        /// <summary>
        /// Stores the current network settings in the boot record and writes it.
        /// </summary>
        private void UpdateBootRecordNetwork()
        {
            // Copies address and mask from the current settings into the record. Bit 0 of Flags is
            // set for DHCP-style operation and cleared for a fixed address. Manual counts as fixed
            // only when both address and mask are non-zero.
            this.bootInformation.IpAddress = (int)this.NetworkPort1Settings.IpAddress.Address;
            this.bootInformation.SubnetMask = (int)this.NetworkPort1Settings.SubnetMask.Address;
            switch (this.NetworkPort1Settings.Configuration)
            {
                case NetworkPortConfiguration.Static:
                    this.bootInformation.Flags &= ~1u;
                    break;
                case NetworkPortConfiguration.Manual:
                    if (this.NetworkPort1Settings.IpAddress.Address != 0 && this.NetworkPort1Settings.SubnetMask.Address != 0)
                    {
                        this.bootInformation.Flags &= ~1u;
                    }
                    else
                    {
                        this.bootInformation.Flags |= 1u;
                    }
                    break;
                case NetworkPortConfiguration.AutomaticIp:
                    this.bootInformation.Flags |= 1u;
                    break;
            }
            // Every call rewrites the whole record.
            this.WriteBootRecord(this.bootInformation);
        }

        /// <summary>
        /// Reads the boot record.
        /// </summary>
        /// <returns></returns>
        private BootInformation ReadBootRecord()
        {
            try
            {
                // The record is read as raw bytes and mapped onto BootInformation. Reads that
                // return fewer bytes than the struct size give null, and so do read errors. The
                // 64-byte buffer assumes the struct is no larger than that.
                using (FileStream onProcStream = new FileInfo(@"/proc/PANDAora/ons").OpenRead())
                {
                    Byte[] buffer = new Byte[64]; // Maximum buffer size...
                    Int32 read = onProcStream.Read(buffer, 0, buffer.Length);
                    Int32 size = Marshal.SizeOf(typeof(BootInformation));
                    if (read >= size)
                    {
                        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                        BootInformation info = (BootInformation)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(BootInformation));
                        handle.Free();
                        return info;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error($"LinuxBasedPlatform->ReadBootRecord: {ex.Message}", ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the boot record.
        /// </summary>
        private void WriteBootRecord(BootInformation information)
        {
            if (information == null)
            {
                throw new ArgumentNullException("information");
            }

            // Marshals the record and then pads it with zeros to the 64 bytes the reader expects.
            // Write errors are logged and not rethrown, so callers go on as if the record were
            // stored.
            Byte[] buffer = new Byte[Marshal.SizeOf(typeof(BootInformation))];
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            Marshal.StructureToPtr(information, handle.AddrOfPinnedObject(), false);
            handle.Free();

            Array.Resize(ref buffer, 64);
            try
            {
                using (FileStream onProcStream = new FileInfo(@"/proc/PANDAora/ons").OpenWrite())
                {
                    onProcStream.Write(buffer, 0, 64);
                }
            }
            catch (Exception ex)
            {
                this.log.Error($"LinuxBasedPlatform->WriteBootRecord: {ex.Message}", ex);
            }
        }


        #endregion
    }


    /// <summary>
    ///     Provides access to device specific platform features and powerups.
    /// </summary>
    internal sealed class NullPlatform : IPlatformFeatures
    {
        private bool inErrorState;
        private uint deviceMinutes;
        private uint dutyMinutes;
        private ushort powerCycles;
        private bool dutyTime;

        #region IPlatformController Members

        public bool CanRestart
        {
            get { return false; }
        }

        public bool CanReset
        {
            get { return false; }
        }

        public bool CanTriggerUpdate
        {
            get { return false; }
        }

        public bool CanSetDateTime
        {
            get { return false; }
        }

        public bool IsInErrorState
        {
            get
            {
                return this.inErrorState;
            }
            private set
            {
                this.inErrorState = value;
            }
        }

        public bool CanGetProcessorSpeed
        {
            get { return false; }
        }

        public bool CanGetProcessorCores
        {
            get { return false; }
        }

        public bool CanGetProcessorLoad
        {
            get { return false; }
        }

        public bool CanGetMemoryTotal
        {
            get { return false; }
        }

        public bool CanGetMemoryFree
        {
            get { return false; }
        }

        public bool CanGetPerformanceIndex
        {
            get { return false; }
        }

        public bool CanAccessDeviceStatistics
        {
            get { return false; }
        }

        public INetworkPortSettings NetworkPort1Settings
        {
            get { return null; }
        }

        public INetworkPortSettings NetworkPort2Settings
        {
            get { return null; }
        }

        public string ThirdPartyLicensesDocumentPath
        {
            get { return null; }
        }

        public uint DeviceMinutes
        {
            get
            {
                return this.deviceMinutes;
            }
            set
            {
                this.deviceMinutes = value;
            }
        }

        public uint DeviceDutyMinutes
        {
            get
            {
                return this.dutyMinutes;
            }
            set
            {
                this.dutyMinutes = value;
            }
        }

        public ushort PowerCycles
        {
            get
            {
                return this.powerCycles;
            }
            set
            {
                this.powerCycles = value;
            }
        }

        public bool IsDutyTime
        {
            get
            {
                return this.dutyTime;
            }
            set
            {
                this.dutyTime = value;
            }
        }

        public bool IsHardwarePlatform
        {
            get { return false; }
        }

        /// <summary>
        /// Reads hardware id of the device.
        /// </summary>
        /// <returns></returns>
        public Guid? ReadHardwareId()
        {
            return null;
        }
        /// <summary>
        /// Restarts device.
        /// </summary>
        public void Restart()
        {
        }

        /// <summary>
        /// Resets device to factory settings.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Checks for update.
        /// </summary>
        /// <returns>
        /// <c>true</c> if new update discovered and can be started.
        /// </returns>
        public bool CheckForUpdate()
        {
            return false;
        }

        /// <summary>
        /// Triggers the update process.
        /// </summary>
        public void TriggerUpdate()
        {
        }

        /// <summary>
        /// Sets the date time information on the device.
        /// </summary>
        /// <param name="dateTime"></param>
        public void SetDateTime(DateTime dateTime)
        {
        }

        public bool SynchronizeTimeWithNtpServer(String ntpServer)
        {
            return false;
        }

        /// <summary>
        /// Applies networking and communication settings and restarts application or internal modules for change to take effect.
        /// </summary>
        /// <param name="networkPort1Settings"></param>
        /// <param name="networkPort2Settings"></param>
        public void ApplyNetworkSettings(INetworkPortSettings networkPort1Settings, INetworkPortSettings networkPort2Settings)
        {
        }

        /// <summary>
        /// Initializes trigger for events regarding network configuration
        /// </summary>
        public void InitializeNetworkSettings()
        {

        }

        /// <summary>
        /// Shuts the network down.
        /// </summary>
        public void ShutdownNetwork()
        {
        }

        /// <summary>
        /// Visualizes error state of the device.
        /// </summary>
        /// <param name="doVisualize"></param>
        public void VisualizeError(bool doVisualize = true)
        {
            this.IsInErrorState = doVisualize;
        }

        public void VisualizeSympholightCooperation(bool isActive)
        {
        }

        /// <summary>
        /// Gets the processor speed.
        /// </summary>
        /// <returns>Speed of the processor in MHz.</returns>
        public uint GetProcessorSpeedMHz()
        {
            return 100;
        }

        /// <summary>
        /// Gets the processor load.
        /// </summary>
        /// <returns>Magnitude of the processor utilization.</returns>
        /// <remarks>Processor utilization magnitude must have range 0-100, i.e. percentage.</remarks>
        public uint GetProcessorLoad()
        {
            return 100;
        }

        /// <summary>
        /// Gets the number of processor cores.
        /// </summary>
        /// <returns>Number of processor cores cores.</returns>
        public uint GetProcessorCores()
        {
            return 1;
        }

        /// <summary>
        /// Gets the total size of the memory.
        /// </summary>
        /// <returns>Total size of the memory in MB.</returns>
        public uint GetTotalMemory()
        {
            return 100;
        }

        /// <summary>
        /// Gets the size of the free memory.
        /// </summary>
        /// <returns>Size of the free memory in MB.</returns>
        public uint GetFreeMemory()
        {
            return 0;
        }

        /// <summary>
        /// Gets the performance index.
        /// </summary>
        /// <returns>Performance index of the device.</returns>
        /// <remarks>Increase in processor load will decrease the performance index and vice versa.</remarks>
        public uint GetPerformanceIndex()
        {
            return 1;
        }
        #endregion
    }
}
