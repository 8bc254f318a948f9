/*
 * Implements the local ENet2 endpoint that announces this instance on the network and decides
 * which remote devices it will track. Once started, a timer runs a repeating three-tick cycle: a
 * who-is-there request, then a full device info message, then a legacy ENet1 announcement on every
 * second pass. Temperature readings are refreshed at most about every 10 seconds and sent in
 * milli-degrees Celsius. Activation, deactivation and each tick all take the base class lock
 * _stateAccess and share the _started flag. Incoming device infos are filtered by this flag, by
 * instance id, by software version and by license level before a remote device object is created.
 */
using System;
using System.Threading;

using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Timing;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

using log4net;

using SympholightCore.ENet.Management;

namespace A
{
    /// <summary>
    /// Only instances built with isSympholight true start the announcement timer and accept remote
    /// devices. Otherwise only the base activation and the instance-selected broadcast run.
    /// </summary>
    internal class LocalSympholightENet2Device : LocalENet2Device
    {
        #region Fields

        /// <summary>
        /// Temperature warnings go to the "ENET" logger.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger("ENET","ENET");
        /// <summary>
        /// Fixed at construction. When false, the timer is never started and GetDeviceForDeviceInfo
        /// rejects every device info.
        /// </summary>
        private readonly bool _isSympholight;
        private readonly IENetSympholightDataProvider _dataProvider;

        private readonly IControllerTemperatureProvider _hardwareStatisticsProvider;
        private readonly IInstanceSelectedEventSource _instanceSelectedEventSource;
        /// <summary>
        /// Core and chassis temperatures are kept in milli-degrees Celsius. Min/Max come from the
        /// provider's range for the hardware base, and Value is updated by
        /// UpdateLocalHardwareStatistics.
        /// </summary>
        private readonly ENetTemperature _coreTemperature;
        private readonly ENetTemperature _chassisTemperature;
        /// <summary>
        /// Drives HandleIdleAnnounceTimer. Its period and handler are set in the constructor, and
        /// it only runs between ActivateSympholight and DeactivateSympholight.
        /// </summary>
        private readonly ITimer _timerInstanceAnnouncement = new ThreadingTimer();
        /// <summary>
        /// Read only to check whether the license level allows AdvancedDmxDevice remotes.
        /// </summary>
        private readonly IProtectionService _protectionService = IoC.Get<IProtectionService>();

        /// <summary>
        /// Latches set on the first over-limit reading so each warning is logged once. Nothing
        /// shown resets them.
        /// </summary>
        private bool _isCoreTemperatureToLow;
        private bool _isChassisTemperatureToLow;

        /// <summary>
        /// Holds the microsecond counter value of the last temperature read, not a future time. The
        /// timer adds 10 s to it to decide when to read again.
        /// </summary>
        private long _nextTimestamp;

        /// <summary>
        /// Serialized ENet1 announcement built once in the constructor and resent unchanged.
        /// </summary>
        private readonly byte[] _idleAnnounceBuffer = null;

        /// <summary>
        /// Flips on every case-0 tick, so the ENet1 buffer goes out on every other visit.
        /// </summary>
        private bool _idleAnnounceTimerTick;

        /// <summary>
        /// Guarded by _stateAccess. Timer ticks that arrive after deactivation see false and send
        /// nothing.
        /// </summary>
        private bool _started;

        /// <summary>
        /// Taken non-blockingly by the timer handler so overlapping ticks are dropped instead of
        /// queued.
        /// </summary>
        private readonly object _sendSynchronizer = new object();

        /// <summary>
        /// Selects the step of the announcement cycle. It starts at 1, so the first tick sends
        /// who-is-there, the second sends device info, and the third goes to case 0.
        /// </summary>
        private int _instanceAnnoucementTimerTicks = 1;

        /// <summary>
        /// The show fields below are plain storage written by callers. Each device info tick copies
        /// their current values into the outgoing message.
        /// </summary>
        private Guid _showSaveId;
        private DateTime _showTimestamp;
        private string _showName;
        private Guid _referenceClockId;

        #endregion

        #region Properties


        /// <summary>
        /// Gets show save Id of the current running show.
        /// </summary>
        /// <remarks></remarks>
        public Guid ShowSaveId
        {
            get { return _showSaveId; }
            set
            {
                _showSaveId = value;
            }
        }


        /// <summary>
        /// Gets the show timestamp.
        /// </summary>
        /// <value>The show timestamp.</value>
        public DateTime ShowTimestamp
        {
            get { return _showTimestamp; }
            set
            {
                _showTimestamp = value;
            }
        }


        /// <summary>
        /// Gets or sets show name of the current running show.
        /// </summary>
        /// <value>The name of the show.</value>
        public string ShowName
        {
            get { return _showName; }
            set
            {
                _showName = value;
            }
        }


        /// <summary>
        /// Gets the device Id of the device who currently serves as the reference clock.
        /// </summary>
        public Guid ReferenceClockId
        {
            get { return _referenceClockId; }
            set
            {
                _referenceClockId = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is sympholight.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is sympholight; otherwise, <c>false</c>.
        /// </value>
        public bool IsSympholight { get { return _isSympholight; } }


        #endregion

        #region Methods

        /// <summary>
        /// Activates the ENet2 device interface.
        /// </summary>
        public void ActivateSympholight()
        {
            // Repeated calls are harmless because the _started check makes the body run only on
            // the first call after construction or deactivation.
            lock (_stateAccess)
            {
                if (!_started)
                {
                    _started = true;

                    if (_isSympholight)
                    {
                        // The announcement cycle runs only for instances flagged as sympholight.
                        _timerInstanceAnnouncement.Start();
                    }
                    // Base activation runs inside the same lock, after _started is set.
                    Activate();

                    if (_instanceSelectedEventSource != null)
                    {
                        // The subscription is paired with the unsubscription in
                        // DeactivateSympholight, so repeated activate/deactivate cycles never
                        // stack handlers.
                        _instanceSelectedEventSource.InstanceSelected += HandleInstanceSelectedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the ENet2 device interface.
        /// </summary>
        public void DeactivateSympholight()
        {
            lock (_stateAccess)
            {
                if (_started)
                {
                    if (_isSympholight)
                    {
                        // IsRunning is checked before stopping the timer.
                        if (_timerInstanceAnnouncement.IsRunning)
                        {
                            _timerInstanceAnnouncement.Stop();
                        }
                    }

                    // Cleared before base deactivation so that a tick already waiting on
                    // _stateAccess finds nothing to do.
                    _started = false;

                    if (_instanceSelectedEventSource != null)
                    {
                        _instanceSelectedEventSource.InstanceSelected -= HandleInstanceSelectedEvent;
                    }

                    // Base deactivation is the last step, mirroring ActivateSympholight, where
                    // base activation comes after the timer start.
                    Deactivate();
                }
            }
        }

        /// <summary>
        /// Called from the constructor and then from the device-info tick when 10 s have passed. It
        /// reads the maximum of each sensor location and rounds it to milli-degrees.
        /// </summary>
        private void UpdateLocalHardwareStatistics()
        {
            // The timestamp is taken before reading, so a slow or NaN read still pushes the next
            // attempt out by 10 s.
            _nextTimestamp = HighResolutionCounter.MicrosValue;
            var coreTemperature = _hardwareStatisticsProvider.GetMaximumTemperature(TemperatureSensorLocation.Primary);
            var chassisTemperature = _hardwareStatisticsProvider.GetMaximumTemperature(TemperatureSensorLocation.Secondary);
            // A NaN reading leaves the previous Value in place, so the message keeps showing the
            // last good temperature.
            if (!double.IsNaN(coreTemperature))
            {
                // For example, a reading of 65.4326 becomes Math.Round(65432.6) = 65433.
                _coreTemperature.Value = (int)Math.Round(coreTemperature * 1000);
                // MaxValue 0 means no range was known and disables the check. With MaxValue 85000,
                // a value of 86200 logs once and later readings stay silent.
                if (!_isCoreTemperatureToLow && _coreTemperature.MaxValue > 0 && _coreTemperature.Value > _coreTemperature.MaxValue)
                {
                    _isCoreTemperatureToLow = true;
                    _log.Warn("Core temperature exceeds safe limit. Actual temperature: " + _coreTemperature.GetTemperatureString(_coreTemperature.Value));
                }
            }
            if (!double.IsNaN(chassisTemperature))
            {
                // Same conversion and latch as for the core sensor, using the Secondary location.
                _chassisTemperature.Value = (int)Math.Round(chassisTemperature * 1000);
                if (!_isChassisTemperatureToLow && _chassisTemperature.MaxValue > 0 && _chassisTemperature.Value > _chassisTemperature.MaxValue)
                {
                    _isChassisTemperatureToLow = true;
                    _log.Warn("Chassis temperature exceeds safe limit. Actual temperature: " + _chassisTemperature.GetTemperatureString(_chassisTemperature.Value));
                }
            }
        }

        /// <summary>
        /// Raised by the instance-selected source while activated. It broadcasts a
        /// connection-select message built for this device to all ENet ports.
        /// </summary>
        private void HandleInstanceSelectedEvent(object sender, EventArgs eventArgs)
        {
            var deviceSelect = ENet2MessageCreator.CreateENetConnectionSelect(this);
            var message = deviceSelect.Prepare(31772, 0, 0, 1);
            
            Port.SendMessage(message, ENetPort.GlobalBroadcast, 0, 0, 1);
        }

        /// <summary>
        /// Runs on the timer thread. It takes _sendSynchronizer first and then _stateAccess, which
        /// is the only lock order used here.
        /// </summary>
        private void HandleIdleAnnounceTimer(object sender, EventArgs eventArgs)
        {
            // skip this tick while the previous one is still sending
            if (!Monitor.TryEnter(_sendSynchronizer))
            {
                // If the previous tick still holds the send lock, this tick is skipped entirely
                // and the cycle step does not advance.
                return;
            }

            // The try is entered only after TryEnter succeeded, so the Monitor.Exit in finally
            // always releases a lock this thread owns.
            try
            {
                lock (_stateAccess)
                {
                    // Nothing is sent or cleaned up unless activated.
                    if (_started)
                    {
                        // get local device name
                        string localDeviceName = _dataProvider.LocalName;

                        // Offline remote devices are cleaned up on every tick, whichever message
                        // is sent.
                        DisposeOfflineDevices();

                        // The step runs 1 to 2 to 0 to 1. Case 1 sends who-is-there, default sends
                        // device info and resets to 0, and case 0 optionally sends ENet1 and
                        // returns to 1. Only the device info goes to Port.DeviceBroadcast; the
                        // others go to the global broadcast.
                        switch (_instanceAnnoucementTimerTicks)
                        {
                            case 0:
                                // send enet1 message each 2nd tick
                                _idleAnnounceTimerTick = !_idleAnnounceTimerTick;
                                // The toggle starts false and becomes true on the first case-0
                                // tick, so ENet1 goes out on ticks 3, 9, 15 and so on.
                                if (_idleAnnounceTimerTick)
                                {
                                    Port.SendMessage(_idleAnnounceBuffer, _idleAnnounceBuffer.Length, ENetPort.GlobalBroadcast, true);
                                }
                                _instanceAnnoucementTimerTicks = _instanceAnnoucementTimerTicks + 1;
                                break;
                            case 1:
                                // create the who-is-there request
                                var deviceInfoWhois = ENet2MessageCreator.CreateENetDeviceInfoWhoIsThere(this, localDeviceName,
                                                                                                         ENetRoutingMode.Forwarding,
                                                                                                         ENetPasswordType.None, ENetPasswordType.None,
                                                                                                         ENetDeviceGroup.Unspecified, ENetDeviceType.Unspecified, ENetNetworkArea.LocalNet, 9);
                                IENet2Message announceMessageForRequest = deviceInfoWhois.Prepare(31772, 0, 0, 1);
                                Port.SendMessage(announceMessageForRequest, ENetPort.GlobalBroadcast, 0, 0, 1);
                                _instanceAnnoucementTimerTicks = _instanceAnnoucementTimerTicks + 1;
                                break;

                            default:
                                // 10 * 1000 * 1000 microseconds is 10 s. If the last read was at
                                // 5,000,000, the next one happens on the first device-info tick
                                // after 15,000,000.
                                if ((_nextTimestamp + 10 * 1000L * 1000L) < HighResolutionCounter.MicrosValue)
                                {
                                    UpdateLocalHardwareStatistics();
                                }

                                // create the device info
                                var deviceInfo = CreateENetDeviceInfo(this, _dataProvider, localDeviceName, SessionPublicKey, ShowSaveId, ShowTimestamp, ShowName, ReferenceClockId, _dataProvider.MasterClockDistance,
                                                                      HighResolutionCounter.MicrosValue, _coreTemperature,
                                                                      _chassisTemperature);

                                // The device info carries show data, clock, temperatures and
                                // configuration from CreateENetDeviceInfo.
                                Port.SendMessage(deviceInfo, Port.DeviceBroadcast, 0, 0, 1);
                                // Returning to 0 makes the next tick the ENet1 step.
                                _instanceAnnoucementTimerTicks = 0;
                                break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(_sendSynchronizer);
            }
        }

        /// <summary>
        /// Gets the remote device for device info.
        /// </summary>
        /// <param name="deviceInfo">The device info.</param>
        /// <returns></returns>
        protected override RemoteENet2Device GetDeviceForDeviceInfo(ENetDeviceInfo deviceInfo)
        {
            // filter unwanted messages    
            if (!_isSympholight)
            {
                // A non-sympholight instance tracks no remote devices. A null result means no
                // remote device is created for this info.
                return null;
            }

            // Render engine infos are tested first, before the ENetDeviceInfoSympholight check
            // below.
            if (deviceInfo is ENetDeviceInfoSympholightRenderEngine)
            {
                // info about render engines
                // create a new one
                return new RemoteENet2DeviceRenderEngine(this, (ENetDeviceInfoSympholightRenderEngine)deviceInfo, 20);
            }

            // An info whose InstanceId equals our configured InstanceId is our own announcement
            // and is rejected.
            var renderEngine = deviceInfo as ENetDeviceInfoSympholight;
            if (renderEngine != null)
            {
                // info about a sympholight
                if (_dataProvider.Configuration.InstanceId == renderEngine.InstanceId)
                {
                    // do not connect to ourself...
                    return null;
                }
                // create a new one
                return new SympholightRemoteENet2Device(this, renderEngine, _dataProvider.DateTimeProvider,
                                                        new StringPropertyDescriptor("Server", PropertyAccess.Read, true,
                                                                                     "Ecn://{0}",
                                                                                     string.Empty, 64));
            }

            var whoIsThere = deviceInfo as ENetDeviceInfoWhoIsThere;
            // Who-is-there infos from Sympholight-type senders with software major version 2 or
            // higher are dropped. Older senders fall through to the later checks.
            if (whoIsThere != null && whoIsThere.DeviceTypeSender == ENetDeviceType.Sympholight && whoIsThere.VersionSoftware.Major >= 2)
            {
                // ignore legacy who is answers
                // sympholights will always announce full connection info
                return null;
            }

            // AdvancedDmxDevice senders get a remote device only at LicenseLevel.ProAV.
            if (deviceInfo.DeviceTypeSender == ENetDeviceType.AdvancedDmxDevice && _protectionService.LicenseLevel != LicenseLevel.ProAV)
            {
                // ignore (unlicensed) AdvancedDmxDevices
                return null;
            }

            // A controller of the Sympl family tells its model by its hardware type; the ENet
            // manager takes it as a Sympl interface.
            var symplInfo = deviceInfo as ENetDeviceInfoSympl;
            if (symplInfo != null)
            {
                // Sympl infos get a read/write server property and keep their hardware type. Any
                // info not matched above becomes a legacy remote device.
                return new RemoteENet2DeviceSympl(this, deviceInfo, new StringPropertyDescriptor("Server", PropertyAccess.ReadWrite, true, "Ecn://{0}", string.Empty, 32), symplInfo.HardwareType);
            }

            // create a new one
            return new RemoteENet2DeviceLegacy(this, deviceInfo, new StringPropertyDescriptor("Server", PropertyAccess.ReadWrite, true, "Ecn://{0}", string.Empty, 32));
        }

        #endregion

        #region Contructor

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="isSympholight">if set to <c>true</c> [is sympholight].</param>
        /// <param name="versionHardware">The version hardware.</param>
        /// <param name="versionSoftware">The version software.</param>
        /// <param name="dataProvider">The data provider.</param>
        /// <param name="hardwareStatisticsProvider">The hardware statistics provider.</param>
        /// <param name="instanceSelectedEventSource">The instance selected event source.</param>
        /// <param name="deviceType">The device type.</param>
        public LocalSympholightENet2Device(ENetPort port, bool isSympholight, VersionNo versionHardware, VersionNo versionSoftware, IENetSympholightDataProvider dataProvider,
                   IControllerTemperatureProvider hardwareStatisticsProvider, IInstanceSelectedEventSource instanceSelectedEventSource, ENetDeviceType deviceType = ENetDeviceType.Agent)
            : base(deviceType, port, versionHardware, versionSoftware)
        {
            // The base class must already have the port, because the ENet1 message below reads
            // Port.PhysicalAddress.
            this._isSympholight = isSympholight;
            this._dataProvider = dataProvider;
            this._hardwareStatisticsProvider = hardwareStatisticsProvider;
            this._instanceSelectedEventSource = instanceSelectedEventSource;

            // The legacy announcement carries the port's MAC address and the local name in Extra.
            var announceMessage = new ENet1Message
            {
                magic = 1162040645u,
                device_type = 5u,
                mac = Port.PhysicalAddress.GetAddressBytes(),
            };

            // set own name
            announceMessage.Extra = dataProvider.LocalName;

            // The ranges depend on dataProvider.HardwareBase. A null range leaves Min and Max at
            // 0, which turns off the over-limit warning.
            var coreTempRangeTemp = hardwareStatisticsProvider.GetTemperatureRange(dataProvider.HardwareBase, TemperatureSensorLocation.Primary);
            var chassisTempRangeTemp = hardwareStatisticsProvider.GetTemperatureRange(dataProvider.HardwareBase, TemperatureSensorLocation.Secondary);
            // Range ends are scaled by 1000 and truncated, not rounded. For example, a maximum of
            // 85.5 becomes 85500.
            _coreTemperature = new ENetTemperature { MinValue = (coreTempRangeTemp != null ? (int)(coreTempRangeTemp.Item1 * 1000.0) : 0), MaxValue = (coreTempRangeTemp != null ? (int)(coreTempRangeTemp.Item2 * 1000.0) : 0), Prefix = ENetPrefix.Milli, Unit = ENetUnit.Celsius };
            _chassisTemperature = new ENetTemperature { MinValue = (chassisTempRangeTemp != null ? (int)(chassisTempRangeTemp.Item1 * 1000.0) : 0), MaxValue = (chassisTempRangeTemp != null ? (int)(chassisTempRangeTemp.Item2 * 1000.0) : 0), Prefix = ENetPrefix.Milli, Unit = ENetUnit.Celsius };
            // Seeds Value and _nextTimestamp before the first tick.
            UpdateLocalHardwareStatistics();

            // The name is serialized now, so later changes to LocalName reach the device info
            // messages but not this ENet1 buffer. The timer period set next is 950 plus
            // Random.Next(100), so it lies between 950 and 1049 and varies per instance.
            _idleAnnounceBuffer = announceMessage.ToByteArray();

            // set instance announce timer period
            _timerInstanceAnnouncement.Period = 950 + (new Random()).Next(100);
            // timer event to send instance information
            _timerInstanceAnnouncement.Tick += HandleIdleAnnounceTimer;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates the device info message.
        /// </summary>
        /// <param name="localPort">The Local port.</param>
        /// <param name="dataProvider">The dataProvider.</param>
        /// <param name="localDeviceName">Name of the local device.</param>
        /// <param name="sessionId">The session id.</param>
        /// <param name="showSaveId">The show save id.</param>
        /// <param name="showTimestamp">The show timestamp.</param>
        /// <param name="showName">Name of the show.</param>
        /// <param name="referenceClockId">The reference clock device id.</param>
        /// <param name="masterClockDistance">The master clock distance.</param>
        /// <param name="localTimestamp">The actual timestamp.</param>
        /// <param name="coreTemperature">The core temperature.</param>
        /// <param name="chassisTemperature">The chassis temperature.</param>
        /// <returns></returns>
        public static IENet2Message CreateENetDeviceInfo(LocalENet2Device localPort, IENetSympholightDataProvider dataProvider,
                                                         string localDeviceName, uint sessionId,
                                                         Guid showSaveId, DateTime showTimestamp, string showName, Guid referenceClockId, ushort masterClockDistance,
                                                         long localTimestamp, ENetTemperature coreTemperature, ENetTemperature chassisTemperature)
        {
            // Static so it can build a device info for any LocalENet2Device. Every field is filled
            // from the arguments or read fresh from dataProvider on each call.
            ISympholightConfigurationInternal configuration = dataProvider.Configuration;
            // A missing port settings object becomes a default NetworkPortSettings instance, so
            // the per-port fields below never dereference null.
            var networkPortSettings = dataProvider.PlatformFeatures.NetworkPort1Settings ?? new NetworkPortSettings();
            var networkPort2Settings = dataProvider.PlatformFeatures.NetworkPort2Settings ?? new NetworkPortSettings();

            // DeviceName is left empty; the local name is sent in DeviceNameUnicode. Reserved is
            // 64 zero bytes, and the sender is always described as a routing Sympholight-type
            // device.
            ENetDeviceInfoSympholight msg = new ENetDeviceInfoSympholight
            {
                MessageLayer1 = MessageLayer1ENet.Global,
                MessageLayer2 = MessageLayer2DeviceInfo.MessageLayer2_2,
                DeviceName = string.Empty,
                DeviceTypeSender = ENetDeviceType.Sympholight,
                DeviceGroupSender = ENetDeviceGroup.Unspecified,
                RoutingModeSender = ENetRoutingMode.Routing,
                AddressIpSender = new IpAddress(localPort.Port.IpAddress),
                IpSubNetMaskSender = new IpAddress(localPort.Port.SubnetMask),
                AddressMacSender = new MacAddress(localPort.Port.PhysicalAddress),
                AddressIpConnectedTo = default(IpAddress),
                AddressMacConnectedTo = default(MacAddress),
                DeviceTypeConnectedTo = ENetDeviceType.Unspecified,
                DeviceGroupId = 0,
                PasswordTypeAdmin = ENetPasswordType.None,
                PasswordTypeUser = ENetPasswordType.None,
                VersionHardware = localPort.HardwareVersion,
                VersionSoftware = localPort.SoftwareVersion,
                ENetVersionNo = default(VersionNo),
                Reserved = new byte[64]
            };

            msg.InstanceId = configuration.InstanceId;                       
            msg.HardwareBase = dataProvider.HardwareBase; 
            // Always reported as Idle, whatever the engine is doing.
            msg.SystemStatus = ENetSympholightSystemStatus.Idle; 
            msg.DeviceNameUnicode = localDeviceName;           
            // These narrowing casts carry the configured value unchanged only when it fits ushort
            // or short.
            msg.WebserverPort = (ushort)(configuration.WebserverPort);
            msg.ShowSessionId = sessionId;
            msg.ShowSaveId = showSaveId;  
            msg.ShowTimestamp = new ENetDateTime(showTimestamp);  
            msg.ShowName = showName;
            msg.ReferenceClockId = referenceClockId;
            msg.MasterClockDistance = masterClockDistance;
            msg.EngineStartTime = dataProvider.EngineStartTime;
            msg.Position = dataProvider.EnginePosition;
            // Clock is the caller's microsecond counter value at send time.
            msg.Clock = localTimestamp;
            msg.CoreTemperature = coreTemperature;
            msg.ChassisTemperature = chassisTemperature;
            msg.EngineFps = dataProvider.EngineFps;
            msg.AutoRestoreShow = configuration.IsAutoRestoreProjectEnabled;
            msg.AutomaticNodeReplacementMode = dataProvider.AutomaticNodeReplacementMode;
            msg.MaximumLogFileAge = (short)(configuration.MaximumLogFileAge);
            msg.TimezoneIndex =(short)(configuration.TimezoneIndex);
            msg.DateTime= new ENetDateTime(dataProvider.DateTimeProvider.Now);
            msg.PerformanceIndex = dataProvider.PlatformFeatures.GetPerformanceIndex();  
            msg.NetworkPort1Configuration = networkPortSettings.Configuration;      
            // Null addresses are sent as default(IpAddress). The same rule applies to every port 1
            // and port 2 address field.
            msg.NetworkPort1IpAddress = networkPortSettings.IpAddress != null ? (IpAddress)networkPortSettings.IpAddress : default(IpAddress);   
            msg.NetworkPort1SubnetMask = networkPortSettings.SubnetMask != null ? (IpAddress)networkPortSettings.SubnetMask : default(IpAddress); 
            msg.NetworkPort1Gateway = networkPortSettings.Gateway != null ? (IpAddress)networkPortSettings.Gateway : default(IpAddress);    
            msg.NetworkPort2Configuration = networkPort2Settings.Configuration;
            msg.NetworkPort2IpAddress = networkPort2Settings.IpAddress != null ? (IpAddress)networkPort2Settings.IpAddress : default(IpAddress);
            msg.NetworkPort2SubnetMask = networkPort2Settings.SubnetMask != null ? (IpAddress)networkPort2Settings.SubnetMask : default(IpAddress);
            msg.NetworkPort2Gateway = networkPort2Settings.Gateway != null ? (IpAddress)networkPort2Settings.Gateway : default(IpAddress);
            msg.BackupEnabled = configuration.IsBackupEnabled;           
            // The backup partner address is always wrapped, even when IsBackupEnabled is false.
            msg.BackupPartnerAddress = new IpAddress(configuration.GetBackupPartnerAddress());
            msg.ControllersInShow = dataProvider.ControllersInShow;           
            msg.ConnectedControllers = dataProvider.ConnectedControllers;
            msg.IsMuted = dataProvider.IsMuted;
            return msg;
        }

        #endregion
    }
}
