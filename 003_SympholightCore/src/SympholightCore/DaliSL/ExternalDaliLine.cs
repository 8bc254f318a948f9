/*
 * Wraps one DALI line engine so the rest of the program sees the line's devices as live devices,
 * progress states and typed events. Engine callbacks (device found, addressed, online, lost,
 * collisions, property changes, line-state changes) arrive in the handlers below. They update the
 * _liveDevices map under _syncRoot, add live devices to or remove them from the devices manager,
 * and raise events again to subscribers of this class. In the other direction, system-device
 * attributes become DaliKeyValuePair lists that AssignDeviceConfig hands to the engine. The
 * constructor subscribes to the engine, and Dispose unsubscribes, stops the engine thread and
 * withdraws the live devices it still holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

using log4net;

using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;

using Torverex.Content;

using Torverex.Dali;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Topology;
using Torverex.Devices.DataCollection;
using Torverex.Devices.Description;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace SympholightCore.DaliSL
{
    public partial class ExternalDaliLine : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Last line state passed through FireLineState. The constructor sets it to Disconnected,
        /// and it is replaced just before each RunningState notification. A caller polling this
        /// field and a RunningState handler therefore see the same object.
        /// </summary>
        public DaliLineStateProgress CurrentLineState;
        /// <summary>
        /// Used only by the attribute-to-key-value conversion, which records colour types in it,
        /// and by the ballast handler, which marks device values as initialised. It plays no part
        /// in live-device bookkeeping.
        /// </summary>
        private readonly DaliManager _daliManager;

        /// <summary>
        /// Receives every live device created in __ProcessDeviceAddUpdate through AddLiveDevice and
        /// is told to drop them through RemoveLiveDevice. It also resolves managed devices, so that
        /// status text can be written onto their live devices.
        /// </summary>
        private readonly IDevicesManager _devicesManager;

        private readonly ILiveDaliDeviceFactory _liveDeviceFactory;

        /// <summary>
        /// Live devices keyed by DaliDevicesEventArgs.ToDeviceAddressKey of protocol type, short
        /// address and instance number. Instance 255 is the device itself; other numbers are input
        /// instances below it. Every read and write takes _syncRoot, and calls into the devices
        /// manager are made only after that lock is released.
        /// </summary>
        private readonly Dictionary<uint, ILiveDaliDevice> _liveDevices;
        /// <summary>
        /// Optional callback run after a top-level device (instance 255) has been added in
        /// __ProcessDeviceAddUpdate. Input instances do not trigger it, and a null action is
        /// allowed.
        /// </summary>
        private readonly Action _postScanAction;
        /// <summary>
        /// Receives sensor samples (lux, motion count, electric power, luminance) from the
        /// property-change handlers. Each sample is stamped with _dateTimeProvider.Now and tied to
        /// the event's system device id.
        /// </summary>
        private readonly IDataCollector _dataCollector;
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Guards _liveDevices only. The event delegate fields use their own lock-free
        /// compare-and-swap updates and do not take this lock.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Makes Dispose run its cleanup once; a second call returns at the top. Other members do
        /// not check this flag.
        /// </summary>
        private bool _isDisposed;

        private string _displayName;
        /// <summary>
        /// Running count of PIR motion events for the whole line, not per device. It grows by one
        /// for each motion event with a non-empty device id, and the new total is what gets pushed.
        /// On a fresh line, motion on sensor A and then on sensor B pushes 1 for A and then 2 for
        /// B.
        /// </summary>
        private int _motionCounter;

        /// <summary>
        /// Logger named after the declaring type found by reflection when the type initialises. The
        /// null-conditional passes null instead of throwing if no method information is available.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod()
                ?.DeclaringType);

        /// <summary>
        /// Localised text fetched once when the type initialises. Both status handlers reuse it as
        /// the device status string when a status event is flagged as invalid input.
        /// </summary>
        private static readonly string InvalidDeviceInputText = TextContentManager
            .GetText("plugin_dali_executionState_invalidDeviceInput");

        /// <summary>
        /// Cached copy of the engine's input type, seeded from the engine in the constructor.
        /// Writes through LineInputType also go to the engine, but OnLineEnginePropertyChanged does
        /// not copy this value back from the engine.
        /// </summary>
        private DaliLineInputType _lineInputType;

        private bool _hasInvalidInputDevices;
        private Guid _assignedSystemDeviceId;

        /// <summary>
        /// Starts at -1 and is reset to -1 by Dispose. SendCommandFrame refuses to send while it is
        /// negative, and OnInterfaceOnlineChanged turns any value outside 0..254 into 255 for the
        /// engine.
        /// </summary>
        private Int32 _lineNo;

        /// <summary>
        /// The engine that does the bus work. Commands are forwarded to it, and its four events are
        /// subscribed from the constructor until Dispose.
        /// </summary>
        private readonly IDaliLineEngine _lineEngine;

        /// <summary>
        /// Interface the line is attached to. The Start and Stop methods test its LiveInterface
        /// before changing the task mode. Its Device.Model is used to look system devices up by id
        /// for log and status text. Dispose disconnects it and sets it to null.
        /// </summary>
        private IDaliInterface _interface;

        private IBusInterface _busInterface;

        /// <summary>
        /// Backing delegates for the custom events below. Each field is replaced as a whole by
        /// compare-and-swap in the accessors and read once in the Fire and On methods. Delegates
        /// are immutable, so a handler list is not changed while it is being invoked.
        /// </summary>
        private EventHandler<DaliDeviceAddress> _deviceAdd;
        private EventHandler<DaliDeviceAddress> _deviceFound;

        private EventHandler<DaliDeviceAddress> _deviceLost;

        private EventHandler<DaliDeviceAddress> _deviceRemoved;

        private EventHandler<DaliLineStateProgress> _runningState;
        private EventHandler<DaliDeviceIndicateEventArgs> _deviceIndicate;

        private EventHandler<DaliDeviceStateEventArgs> _deviceStateChanged;

        private PropertyChangedEventHandler _propertyChanged;
        private EventHandler<bool> _unaddressedDevicesPresentChanged;

        /// <summary>
        /// Builds the wrapper around an engine that already exists. LineEngine is assigned before
        /// UpdateDisplayName runs, and the engine's four events are wired near the end, after the
        /// mirrored values have been read from the engine. The line starts in the Disconnected
        /// state with LineNo -1.
        /// </summary>
        internal ExternalDaliLine(
            IDaliLineEngine lineEngine,
            IDevicesManager devicesManager,
            DaliManager daliManager,
            String displayName,
            Action postScanAction,
            IDataCollector dataCollector,
            IDateTimeProvider dateTimeProvider
        )
        {
            // Starts empty. Entries appear only through __ProcessDeviceAddUpdate, driven by device
            // events from the engine.
            _liveDevices = new Dictionary<uint, ILiveDaliDevice>();
            
            _postScanAction = postScanAction;

            _lineEngine = lineEngine;

            // Each line owns its own factory, which turns an address plus a system device type
            // into a live device in __ProcessDeviceAddUpdate.
            _liveDeviceFactory = new LiveDaliDeviceFactory();

            _devicesManager = devicesManager;

            _daliManager = daliManager;

            _displayName = displayName;
            _isDisposed = false;

            _dataCollector = dataCollector;
            _dateTimeProvider = dateTimeProvider;
            // LineNo is not determined yet
            LineNo = -1;

            _lineInputType = lineEngine.LineInputType;
            // Passes the display name given to the constructor on to the engine. DisplayName
            // already holds the same string, so its setter returns early and no PropertyChanged is
            // raised during construction.
            UpdateDisplayName(DisplayName);

            _hasInvalidInputDevices = lineEngine.HasInvalidInputDevices;

            // These four subscriptions are matched by four removals in Dispose; adding a
            // subscription here needs a matching removal there.
            LineEngine.DevicePropertyChanged += OnDevicePropertyChanged;
            LineEngine.LineEngineChanged += OnLineEngineChanged;
            LineEngine.UnaddressedDevicesPresentChanged += OnEngineUnaddressedDevicesPresentChanged;
            LineEngine.PropertyChanged += OnLineEnginePropertyChanged;
            // Initial state until OnLineEngineChanged reports Connected or another state from the
            // engine.
            CurrentLineState = new DaliLineStateProgress(DaliLineStateProgress.LineState.Disconnected);
        }
        public void Dispose()
        {
            // Teardown order: set the flag, stop the engine thread, detach the four engine
            // handlers, withdraw the live devices, disconnect the interface, then clear the
            // references. A second call returns here without repeating any step.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Stop updating/monitoring line. After this, the devices may no longer be online. 
            LineEngine.StopEngineThread();

            LineEngine.PropertyChanged -= OnLineEnginePropertyChanged;
            LineEngine.UnaddressedDevicesPresentChanged -= OnEngineUnaddressedDevicesPresentChanged;
            LineEngine.DevicePropertyChanged -= OnDevicePropertyChanged;
            LineEngine.LineEngineChanged -= OnLineEngineChanged;

            // Remove all live devices from Device Management of SL-Core

            List<ILiveDaliDevice> liveDevices;
            // Takes the snapshot and clears the map under the lock, then calls the devices manager
            // outside it. The manager's RemoveLiveDevice therefore never runs while _syncRoot is
            // held.
            lock (_syncRoot)
            {
                liveDevices = _liveDevices.Values.ToList();

                _liveDevices.Clear();
            }

            foreach (var liveDevice in liveDevices)
            {
                _devicesManager.RemoveLiveDevice(liveDevice);
            }

            // Disconnects only when an interface is attached. __Disconnect receives the interface
            // before the property is cleared below.
            if (Interface != null)
            {
                __Disconnect(Interface);
            }

            BusInterface = null;
            Interface = null;
            // Back to the undetermined line index, so any later SendCommandFrame call returns
            // without sending.
            LineNo = -1;
        }
        /// <summary>
        /// Plain stored value with no change notification, unlike DisplayName, LineInputType and
        /// HasInvalidInputDevices.
        /// </summary>
        public Guid AssignedSystemDeviceId
        {
            get
            {
                return _assignedSystemDeviceId;
            }

            set
            {
                _assignedSystemDeviceId = value;
            }
        }
        /// <summary>
        /// Read from the engine on every access. It is the line id placed in the device-state
        /// events built by the __FireDeviceInfoEvent overloads.
        /// </summary>
        public Guid LineId
        {
            get
            {
                return LineEngine.Id;
            }
        }
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, using string equality. The
        /// setter does not touch the engine; UpdateDisplayName sets both.
        /// </summary>
        public String DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                if (_displayName == value)
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Notifies only on change, and logs an error only on a false-to-true transition; clearing
        /// the flag writes nothing to the log. OnLineEnginePropertyChanged keeps it in step with
        /// the engine.
        /// </summary>
        public Boolean HasInvalidInputDevices
        {
            get
            {
                return _hasInvalidInputDevices;
            }

            set
            {
                if (_hasInvalidInputDevices == value)
                {
                    return;
                }

                _hasInvalidInputDevices = value;
                OnPropertyChanged();

                if (_hasInvalidInputDevices)
                {
                    Log.Error($"Line ({DisplayName}) has invalid input devices handled as truncated groups.");
                }
            }
        }

        /// <summary>
        ///     Line index in SL-Core.
        /// </summary>
        public Int32 LineNo
        {
            get
            {
                return _lineNo;
            }

            private set
            {
                _lineNo = value;
            }
        }
        /// <summary>
        /// An unchanged value touches neither the subscribers nor the engine. A new value raises
        /// PropertyChanged first and is then written to the engine.
        /// </summary>
        public DaliLineInputType LineInputType
        {
            get
            {
                return _lineInputType;
            }

            set
            {
                if (_lineInputType == value)
                {
                    return;
                }

                _lineInputType = value;
                OnPropertyChanged();
                LineEngine.LineInputType = _lineInputType;
            }
        }
        internal IDaliLineEngine LineEngine
        {
            get
            {
                return _lineEngine;
            }
        }

        // Dali Line Interface 
        internal IDaliInterface Interface
        {
            get
            {
                return _interface;
            }

            private set
            {
                _interface = value;
            }
        }

        // Dali Line Bus Interface 
        internal IBusInterface BusInterface
        {
            get
            {
                return _busInterface;
            }

            private set
            {
                _busInterface = value;
            }
        }

        /// <summary>
        /// The custom accessors change the delegate field without a lock. Each one reads the
        /// current list, builds the combined list, and publishes it with
        /// Interlocked.CompareExchange only if the field still holds what was read. If another
        /// thread changed the field in between, the loop retries with the newer value. Every event
        /// below uses the same pattern. DeviceAdd is raised after a live device is created in
        /// __ProcessDeviceAddUpdate.
        /// </summary>
        public event EventHandler<DaliDeviceAddress>
            DeviceAdd
        {
            add
            {
                var previousHandler = _deviceAdd;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    // CompareExchange returns the value the field held before the call. That value
                    // equals wh exactly when the swap took effect, which ends the loop.
                    previousHandler = Interlocked.CompareExchange(ref _deviceAdd, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                // Mirror of add using Delegate.Remove. Removing a handler that was never added
                // leaves the list as it was, and the loop still ends after one successful swap.
                var previousHandler = _deviceAdd;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceAdd, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        public event EventHandler<DaliDeviceAddress>
            DeviceFound
        {
            add
            {
                var previousHandler = _deviceFound;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceFound, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _deviceFound;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceFound, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        /// <summary>
        /// Raised by __ProcessDeviceLost, always with instance 255, whatever instance the engine
        /// event named.
        /// </summary>
        public event EventHandler<DaliDeviceAddress>
            DeviceLost
        {
            add
            {
                var previousHandler = _deviceLost;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceLost, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _deviceLost;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceLost, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        /// <summary>
        /// Raised by __ProcessDeviceFound after the live device registered for the found address
        /// has been withdrawn. The address always carries instance 255.
        /// </summary>
        public event EventHandler<DaliDeviceAddress>
            DeviceRemoved
        {
            add
            {
                var previousHandler = _deviceRemoved;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceRemoved, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _deviceRemoved;

                EventHandler<DaliDeviceAddress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceRemoved, (EventHandler<DaliDeviceAddress>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        /// <summary>
        /// Raised through FireLineState for each engine event mapped in OnLineEngineChanged;
        /// CurrentLineState is updated just before.
        /// </summary>
        public event EventHandler<DaliLineStateProgress>
            RunningState
        {
            add
            {
                var previousHandler = _runningState;

                EventHandler<DaliLineStateProgress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _runningState, (EventHandler<DaliLineStateProgress>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _runningState;

                EventHandler<DaliLineStateProgress> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _runningState, (EventHandler<DaliLineStateProgress>)eh, wh);
                } while (previousHandler != wh);
            }
        }
        /// <summary>
        /// Raised for identification visualisation values: from the Display protocol with instance
        /// 255, and from input instances with their own instance number.
        /// </summary>
        public event EventHandler<DaliDeviceIndicateEventArgs>
            DeviceIndicate
        {
            add
            {
                var previousHandler = _deviceIndicate;

                EventHandler<DaliDeviceIndicateEventArgs> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceIndicate, (EventHandler<DaliDeviceIndicateEventArgs>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _deviceIndicate;

                EventHandler<DaliDeviceIndicateEventArgs> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceIndicate, (EventHandler<DaliDeviceIndicateEventArgs>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        /// <summary>
        /// Carries connection-info, error and warning states, created by the three
        /// __FireDeviceInfoEvent overloads and raised through OnDeviceStateChanged.
        /// </summary>
        public event
            EventHandler<DaliDeviceStateEventArgs> DeviceStateChanged
        {
            add
            {
                var previousHandler = _deviceStateChanged;

                EventHandler<DaliDeviceStateEventArgs> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceStateChanged, (EventHandler<DaliDeviceStateEventArgs>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _deviceStateChanged;

                EventHandler<DaliDeviceStateEventArgs> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _deviceStateChanged, (EventHandler<DaliDeviceStateEventArgs>)eh,
                        wh);
                } while (previousHandler != wh);
            }
        }
        /// <summary>
        /// The INotifyPropertyChanged event. OnPropertyChanged raises it with the caller's member
        /// name, for DisplayName, HasInvalidInputDevices and LineInputType.
        /// </summary>
        public event PropertyChangedEventHandler
            PropertyChanged
        {
            add
            {
                var previousHandler = _propertyChanged;

                PropertyChangedEventHandler wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler =
                        Interlocked.CompareExchange(ref _propertyChanged, (PropertyChangedEventHandler)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _propertyChanged;

                PropertyChangedEventHandler wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler =
                        Interlocked.CompareExchange(ref _propertyChanged, (PropertyChangedEventHandler)eh, wh);
                } while (previousHandler != wh);
            }
        }

        /// <summary>
        /// Relays the engine's event of the same name. This line becomes the sender, and the
        /// engine's flag is passed on unchanged.
        /// </summary>
        public event EventHandler<bool>
            UnaddressedDevicesPresentChanged
        {
            add
            {
                var previousHandler = _unaddressedDevicesPresentChanged;

                EventHandler<bool> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Combine(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _unaddressedDevicesPresentChanged, (EventHandler<bool>)eh, wh);
                } while (previousHandler != wh);
            }

            remove
            {
                var previousHandler = _unaddressedDevicesPresentChanged;

                EventHandler<bool> wh;

                do
                {
                    wh = previousHandler;
                    var eh = Delegate.Remove(wh, value);

                    previousHandler = Interlocked.CompareExchange(ref _unaddressedDevicesPresentChanged, (EventHandler<bool>)eh, wh);
                } while (previousHandler != wh);
            }
        }

        public ILiveDaliDevice GetLiveDevice(DaliProtocolType protocolType, Byte shortAddress, Byte channelNo)
        {
            // Uses the same key function as the device event handlers. channelNo is the instance
            // number, so 255 fetches the device itself and 0..31 fetch input instances. Returns
            // null when nothing is registered under the key.
            uint key =
                DaliDevicesEventArgs.ToDeviceAddressKey(protocolType, shortAddress, channelNo);

            lock (_syncRoot)
            {
                if (_liveDevices.TryGetValue(key, out var device))
                {
                    return device;
                }
            }

            return null;
        }

        /// <summary>
        ///     Returns a list of System device instances which are addressed by the given protocol type and short address.
        /// </summary>
        /// <param name="protocolType"></param>
        /// <param name="shortAddress"></param>
        /// <param name="instanceSystemDevices"></param>
        /// <returns>
        ///     True list contains system devices, false list contains no system device.
        /// </returns>
        public Boolean GetMatchedLiveDeviceInstances(DaliProtocolType protocolType, Byte shortAddress,
            out List<ISystemDevice> instanceSystemDevices)
        {
            // The out list is created before any check, so callers get an empty list rather than
            // null on failure. The method returns false when no top-level device (instance 255)
            // exists, and also when that device has no child with a system device.
            instanceSystemDevices = new List<ISystemDevice>();

            var parentLiveDevice = GetLiveDevice(protocolType, shortAddress, 255);

            if (parentLiveDevice == null)
            {
                return false;
            }

            // The parent is looked up under one lock and the children are scanned under a second
            // one. The children found are whatever the map holds during that second lock.
            lock (_syncRoot)
            {
                foreach (var device in _liveDevices.Values)
                {
                    // Reference comparison with the parent object. Only instances linked to this
                    // exact parent count; an instance created while no parent was registered has a
                    // null parent and is not matched.
                    if (device == null || device.ParentLiveDevice != parentLiveDevice)
                    {
                        continue;
                    }

                    if (device.HasSystemDevice)
                    {
                        instanceSystemDevices.Add(device.GetSystemDevice());
                    }
                }
            }

            return instanceSystemDevices.Count > 0;
        }
        public void ExecuteDeviceInstantCommand(DaliInstantDeviceCommand command)
        {
            // Forwards the command to the engine as is, without the online check used by the
            // task-mode setters.
            LineEngine.ExecuteDeviceInstantCommand(command);
        }
        public void SetIdentifySingleDevice(DaliProtocolType protocolType, byte shortAddress, bool doIdentify)
        {
            // DALI short addresses run 0..63, so 64 and above are ignored without an error. For
            // example, 70 sends nothing, while 5 sends SetIdentify to short address 5 with
            // argument 1 to start or 0 to stop.
            if (shortAddress >= 64)
            {
                return;
            }

            LineEngine.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(protocolType,
                DaliAddressType.Short, shortAddress,
                DaliInstantDeviceCommand.InstantCommandType.SetIdentify, doIdentify ? (UInt32)1 : 0));
        }
        public void SetIdentifyLineDevices(DaliProtocolType protocolType, bool doIdentify)
        {
            // Broadcast version of the same command, reaching every device of the given protocol
            // type on the line. No range check is needed because no short address is involved.
            LineEngine.ExecuteDeviceInstantCommand(new DaliInstantDeviceCommand(protocolType,
                DaliAddressType.Broadcast, 0,
                DaliInstantDeviceCommand.InstantCommandType.SetIdentify, doIdentify ? (UInt32)1 : 0));
        }

        /// <summary>
        ///     Starts an operating mode in which the line searches for devices with a short address and then deletes it.
        /// </summary>
        public void StartScanAndDeleteMultipleAddressed()
        {
            // The property pattern is false when LiveInterface is null or offline. In that case
            // the mode request is dropped without an error or a retry.
            if (Interface.LiveInterface is { IsOnline: true })
            {
                LineEngine.TaskManageMode = TaskManageType.ScanAndDeleteMultipleAddressed;
            }
        }

        /// <summary>
        ///     Starts an operating mode in which the line selects all devices without short address for programming.
        /// </summary>
        public void StartAddressAll()
        {
            // Same online guard. The mode switch is a single property write on the engine.
            if (Interface.LiveInterface is { IsOnline: true })
            {
                LineEngine.TaskManageMode = TaskManageType.AddressAll;
            }
        }

        public void StartAddressUnaddressed()
        {
            if (Interface.LiveInterface is { IsOnline: true })
            {
                // Same online guard as the other task-mode setters.
                LineEngine.TaskManageMode = TaskManageType.AddressUnaddressed;
            }
        }


        /// <summary>
        ///     Stops an already running search process/operating mode.
        /// </summary>
        public void StopScanOrAddressing()
        {
            // Stop is also guarded, so when the interface is offline the engine's current task
            // mode is left as it is.
            if (Interface.LiveInterface is { IsOnline: true })
            {
                LineEngine.TaskManageMode = TaskManageType.Stop;
            }
        }

        public void UpdateDeviceAttribute(ISystemDevice sysDevice, IAttributeAccessorBase attribute)
        {
            // Sends only the key/value pairs for this one attribute. The device's address, engine
            // device type, input-instance map and id are still passed in full on every call. An
            // attribute that maps to nothing still results in an AssignDeviceConfig call with an
            // empty list.
            __GetDeviceAddressInfo(sysDevice, out var protocolType, out var shortAddress, out var deviceType,
                out var instanceNo, out var inputInstances);

            var keyValues = new List<DaliKeyValuePair>();
            __AddAttributeKeyValues(_daliManager, sysDevice, attribute, instanceNo, ref keyValues);
            LineEngine.AssignDeviceConfig(protocolType, shortAddress, instanceNo, sysDevice.ID, deviceType,
                inputInstances, keyValues);
        }

        public void AddDevice(ISystemDevice device)
        {
            // Builds the full configuration from every attribute of the device through
            // __GetDeviceConfig and hands it to the engine in one call.
            var keyValues = __GetDeviceConfig(_daliManager, device, out var protocolType, out var shortAddress,
                out var instanceNo, out var deviceType, out var inputInstances);
            LineEngine.AssignDeviceConfig(protocolType, shortAddress, instanceNo, device.ID, deviceType,
                inputInstances, keyValues);
        }
        public void RemoveDevice(DaliDeviceAddress address)
        {
            // Removes only the engine-side configuration for that address and instance.
            // _liveDevices and the devices manager are left as they are.
            LineEngine.RemoveDeviceConfig(address.ProtocolType, address.ShortAddress, address.InstanceNo);
        }
        public ILiveDaliDevice[] GetLiveDevices()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while device events
            // add or remove entries.
            lock (_syncRoot)
            {
                return _liveDevices.Values.ToArray();
            }
        }
        public void UpdateDisplayName(string name)
        {
            // Sets the engine's name first and then DisplayName. DisplayName raises
            // PropertyChanged only if the name differs.
            if (LineEngine == null)
            {
                return;
            }

            LineEngine.DisplayName = name;
            DisplayName = name;
        }
        public void DeleteDeviceShortAddress(DaliProtocolType protocolType, byte shortAddress)
        {
            // This and the following four methods pass operations on real bus devices straight to
            // the engine, without the online guard used by the task-mode setters.
            LineEngine.DeleteRealDeviceShortAddress(protocolType,shortAddress);
        }

        public void ModifyRealDeviceShortAddress(DaliProtocolType protocolType, byte oldShortAddress,
            byte newShortAddress)
        {
            LineEngine.ModifyRealDeviceShortAddress(protocolType, oldShortAddress, newShortAddress);
        }

        public void RescanRealDevice(DaliProtocolType protocolType, byte shortAddress)
        {
            LineEngine.RescanRealDevice(protocolType, shortAddress);
        }

        public void ResetRealDevice(DaliProtocolType protocolType, byte shortAddress)
        {
            LineEngine.ResetRealDevice(protocolType, shortAddress);
        }

        public void RemoveRealDevice(DaliProtocolType protocolType, byte shortAddress)
        {
            LineEngine.RemoveRealDevice(protocolType, shortAddress);
        }
        protected virtual void FireDeviceAddEvent(DaliDeviceAddress e)
        {
            // Each raiser invokes the delegate field as read at that moment; a null field means no
            // subscribers and nothing happens. The raisers are virtual, so a derived class can
            // override them.
            _deviceAdd?.Invoke(this, e);
        }
        protected virtual void FireDeviceFoundEvent(DaliDeviceAddress e)
        {
            _deviceFound?.Invoke(this, e);
        }
        protected virtual void FireDeviceLostEvent(DaliDeviceAddress e)
        {
            _deviceLost?.Invoke(this, e);
        }
        protected virtual void FireDeviceRemovedEvent(DaliDeviceAddress e)
        {
            _deviceRemoved?.Invoke(this, e);
        }

        protected virtual void FireLineState(DaliLineStateProgress e)
        {
            // The state is stored before the notification, so handlers that read CurrentLineState
            // see the state they are being told about.
            CurrentLineState = e;
            _runningState?.Invoke(this, e);
        }

        protected virtual void FireDeviceIndicate(DaliDeviceIndicateEventArgs e)
        {
            _deviceIndicate?.Invoke(this, e);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling setter's name. For example, a change of
            // DisplayName raises the event with "DisplayName".
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnDeviceStateChanged(DaliDeviceStateEventArgs e)
        {
            _deviceStateChanged?.Invoke(this, e);
        }

        internal virtual void OnDevicesChanged(object sender, DaliDevicesEventArgs e)
        {
            // Entry point for device events from the engine. Each event type goes to its own
            // handler, and types not listed here are ignored. The constructor does not subscribe
            // this method to the engine.
            switch (e.EventType)
            {
                case DaliDevicesEventArgs.DevicesEventType.DeviceAddressed:
                    __ProcessDeviceAddressed(e);
                    break;
                case DaliDevicesEventArgs.DevicesEventType.DeviceFound:
                    __ProcessDeviceFound(e);
                    break;
                case DaliDevicesEventArgs.DevicesEventType.DeviceOnline:
                    __ProcessDeviceOnline(e);
                    break;
                case DaliDevicesEventArgs.DevicesEventType.DeviceLose:
                    __ProcessDeviceLost(e);
                    break;
                case DaliDevicesEventArgs.DevicesEventType.DeviceCollision:
                    __ProcessDeviceIsCollsion(e);
                    break;
                case DaliDevicesEventArgs.DevicesEventType.DeviceIndexCollision:
                    __ProcessDeviceAddressedCollsion(e);
                    break;
            }
        }

        internal String __GetDeviceProtocolTypeAsText(DaliProtocolType protType)
        {
            // Returns localised names for the Ballast, Input and Display protocol types. Any other
            // value gives an empty string, so the label from the overload below then starts with a
            // space.
            switch (protType)
            {
                case DaliProtocolType.Ballast:
                    return TextContentManager.GetText("plugin_dali_ballast");
                case DaliProtocolType.Input:
                    return TextContentManager.GetText("plugin_dali_input");
                case DaliProtocolType.Display:
                    return TextContentManager.GetText("plugin_dali_display");
                default:
                    return String.Empty;
            }
        }

        internal String __GetDeviceProtocolTypeAsText(DaliProtocolType protType, byte addr)
        {
            // Builds the label used in log lines and status strings from the protocol name, the
            // line's display name and the address byte.
            return $"{__GetDeviceProtocolTypeAsText(protType)} (Line: {DisplayName}, 0x{addr.ToString()}";
        }

        internal void SendCommandFrame(IDaliCommandFrame cmdFrame)
        {
            // Sending needs an assigned line index and an engine. The frame is wrapped in a frame
            // addressed to the controller, with the line index cast to a byte; LineNo 3, for
            // example, is sent as 3.
            if (LineNo < 0 || LineEngine == null)
            {
                return;
            }

            IDaliCommandFrame cmd = DaliInterfaceCommandFrame.CreateToControllerFrame(
                (byte)LineNo, cmdFrame);

            Interface.SendDaliCommandFrame(cmd);
        }

        internal void StartScan()
        {
            // Query mode, behind the same online guard as the other task-mode setters.
            if (Interface.LiveInterface is { IsOnline: true })
            {
                LineEngine.TaskManageMode = TaskManageType.Query;
            }
        }

        internal void __AttributeChanged(ISystemDevice sysDevice, IAttributeAccessorBase attribute)
        {
            // A change to the address attribute sends the whole configuration from
            // __GetDeviceConfig again, under the address now stored on the device. An invalid
            // address sends nothing. Any other attribute goes through UpdateDeviceAttribute,
            // including a null one, for which the engine receives an empty list.
            if (attribute?.Descriptor is DaliDeviceAddressAttributeDescriptor)
            {
                // The attribute value is cast straight to DaliDeviceAddress, so an attribute with
                // this descriptor must hold that type.
                if (((DaliDeviceAddress)attribute.GetValue()).IsValid)
                {
                    var keyValues = __GetDeviceConfig(_daliManager, sysDevice, out var protocolType,
                        out var shortAddress, out var instanceNo, out var deviceType, out var inputInstances);

                    LineEngine.AssignDeviceConfig(protocolType, shortAddress, instanceNo, sysDevice.ID, deviceType,
                        inputInstances, keyValues);
                    return;
                }
            }
            else
            {
                UpdateDeviceAttribute(sysDevice, attribute);
            }
        }
        private void OnLineEnginePropertyChanged(object source, PropertyChangedEventArgs e)
        {
            // Only HasInvalidInputDevices is copied from the engine; other property names raised
            // by the engine are ignored.
            if (e.PropertyName == "HasInvalidInputDevices")
            {
                HasInvalidInputDevices = LineEngine.HasInvalidInputDevices;
            }
        }

        private void OnEngineUnaddressedDevicesPresentChanged(object source, bool e)
        {
            // Raised again with this line as the sender, so subscribers receive the line wrapper
            // rather than the engine.
            _unaddressedDevicesPresentChanged?.Invoke(this, e);
        }
        private void __ProcessDeviceFound(DaliDevicesEventArgs args)
        {
            // A found device replaces whatever was registered under its key. The old live device
            // is withdrawn, together with instances 0..31 if it is an input device at instance
            // 255, and DeviceRemoved is raised with instance 255. This handler creates nothing;
            // new live devices come only from __ProcessDeviceAddressed.
            ILiveDaliDevice liveDevice;
            lock (_syncRoot)
            {
                if (_liveDevices.TryGetValue(args.DeviceAddressKey, out liveDevice))
                {
                    _liveDevices.Remove(args.DeviceAddressKey);
                }
            }

            // __RemoveLiveDevice returns at once for null, so DeviceRemoved below is raised even
            // when nothing was registered under the key.
            __RemoveLiveDevice(liveDevice);

            FireDeviceRemovedEvent(new DaliDeviceAddress(args.LineEngineId,
                args.ProtocolType, args.ShortAddress, 255));
        }

        private void __ProcessDeviceAddressed(DaliDevicesEventArgs args)
        {
            // Maps the engine's device type to a system device type. Unknown types return without
            // creating anything. For example, StdPushButton becomes DaliStdInputPushButton, and a
            // live device is then created for the event's protocol type, address and instance
            // number.
            ISystemDeviceType sysDevType;

            switch (args.DeviceType)
            {
                case DaliDeviceType.BallastPowerSupply:
                    sysDevType = DaliBallastType.DaliBallast;
                    break;
                case DaliDeviceType.InvalidInput:
                    sysDevType = DaliOsmInputTypes.DaliInvalidInput;
                    break;
                case DaliDeviceType.PushButton:
                    sysDevType = DaliOsmInputTypes.DaliButton;
                    break;
                case DaliDeviceType.LightSensor:
                    sysDevType = DaliOsmInputTypes.DaliLightSensor;
                    break;
                case DaliDeviceType.PirSensor:
                    sysDevType = DaliOsmInputTypes.DaliPir;
                    break;
                case DaliDeviceType.StdInput:
                    sysDevType = DaliStdInputTypes.DaliStdInputDevice;
                    break;
                case DaliDeviceType.StdGeneric:
                    sysDevType = DaliStdInputTypes.DaliStdInputGeneric;
                    break;
                case DaliDeviceType.StdPushButton:
                    sysDevType = DaliStdInputTypes.DaliStdInputPushButton;
                    break;
                case DaliDeviceType.StdAbsolute:
                    sysDevType = DaliStdInputTypes.DaliStdInputAbsolute;
                    break;
                case DaliDeviceType.StdOccupanySensor:
                    sysDevType = DaliStdInputTypes.DaliStdInputOccupancySensor;
                    break;
                case DaliDeviceType.StdLightSensor:
                    sysDevType = DaliStdInputTypes.DaliStdInputLightSensor;
                    break;
                default:
                    return;
            }

            __ProcessDeviceAddUpdate(args.ProtocolType, args.ShortAddress, args.InstanceNo, sysDevType,
                args.IsCollisionDetected);
        }

        private void __RemoveLiveDevice(ILiveDaliDevice parentLiveDev)
        {
            // For an input device at instance 255, every instance 0..31 under the same short
            // address is withdrawn first, then the device itself; any other device is withdrawn
            // alone. Each key is taken out of the map under the lock and handed to the devices
            // manager after the lock is released.
            if (parentLiveDev == null)
            {
                return;
            }

            if (parentLiveDev.RealDeviceAddress.ProtocolType == DaliProtocolType.Input &&
                parentLiveDev.RealDeviceAddress.InstanceNo == 255)
            {
                // All 32 instance slots are checked. A missing key leaves liveDevice null, and
                // that slot is skipped.
                for (byte instNo = 0; instNo < 32; instNo++)
                {
                    uint key = DaliDevicesEventArgs.ToDeviceAddressKey(parentLiveDev.RealDeviceAddress.ProtocolType,
                        parentLiveDev.RealDeviceAddress.ShortAddress, instNo);

                    ILiveDaliDevice liveDevice;
                    lock (_syncRoot)
                    {
                        if (_liveDevices.TryGetValue(key, out liveDevice))
                        {
                            _liveDevices.Remove(key);
                        }
                    }

                    if (liveDevice != null)
                    {
                        _devicesManager.RemoveLiveDevice(liveDevice);
                    }
                }
            }

            lock (_syncRoot)
            {
                // Removes the parent's key again. When a caller such as __ProcessDeviceFound has
                // already removed it, Dictionary.Remove simply returns false.
                _liveDevices.Remove(
                    DaliDevicesEventArgs.ToDeviceAddressKey(parentLiveDev.RealDeviceAddress.ProtocolType,
                        parentLiveDev.RealDeviceAddress.ShortAddress, parentLiveDev.RealDeviceAddress.InstanceNo)
                );
            }

            _devicesManager.RemoveLiveDevice(parentLiveDev);
        }

        private void __ProcessDeviceAddUpdate(DaliProtocolType protType, byte shortAddress, byte instanceNo,
            ISystemDeviceType sysDevType, bool collisionDetected)
        {
            // Creates a new live device for an address and replaces any map entry under the same
            // key. An input instance (instance other than 255) looks up its parent at instance 255
            // to link to; if no parent is registered, null is passed. The new device is
            // registered, handed to the devices manager, announced through DeviceAdd, and then
            // marked offline until a DeviceOnline event arrives.
            var realDevAddress = new DaliDeviceAddress(LineEngine.Id, protType,
                shortAddress, instanceNo);

            // Each live device gets its own status property descriptor, built with the name
            // DaliStatus, read-only access and an empty default value. The status handlers later
            // write the DeviceStatus text.
            StringPropertyDescriptor property = new StringPropertyDescriptor("DaliStatus",
                PropertyAccess.ReadOnly, true, "State", String.Empty);

            uint key =
                DaliDevicesEventArgs.ToDeviceAddressKey(protType, shortAddress, instanceNo);

            lock (_syncRoot)
            {
                if (_liveDevices.ContainsKey(key))
                {
                    _liveDevices.Remove(key);
                }
            }

            ILiveDaliDevice parentLiveDev = null;

            if (protType == DaliProtocolType.Input && instanceNo != 255)
            {
                // get live device of parent device
                lock (_syncRoot)
                {
                    _liveDevices.TryGetValue(
                        DaliDevicesEventArgs.ToDeviceAddressKey(protType, shortAddress, 255),
                        out parentLiveDev);
                }
            }

            ILiveDaliDevice liveDev = _liveDeviceFactory.Create(_devicesManager, parentLiveDev, realDevAddress,
                LineEngine, sysDevType, property, collisionDetected);

            lock (_syncRoot)
            {
                _liveDevices.Add(key, liveDev);
            }

            _devicesManager.AddLiveDevice(liveDev, sysDevType);
            FireDeviceAddEvent(new DaliDeviceAddress(LineEngine.Id, protType,
                shortAddress, instanceNo));

            // The post-scan action runs only for top-level devices. Adding a parent and its
            // instances triggers it once, for the parent.
            if (instanceNo == 255)
            {
                _postScanAction?.Invoke();
            }

            // Set after the device has been announced, so a new device always starts offline.
            // __ProcessDeviceOnline turns the flag on when the engine reports the device online.
            liveDev.SetIsOnline(false);
        }

        private void __ProcessDeviceLost(DaliDevicesEventArgs args)
        {
            // Marks the live device offline if one is registered. DeviceLost and a DeviceLost
            // connection-state event are raised even when none is registered. The log is a warning
            // for devices not found in the interface's model and an error naming the device
            // otherwise.
            ILiveDaliDevice liveDev;

            lock (_syncRoot)
            {
                _liveDevices.TryGetValue(args.DeviceAddressKey, out liveDev);
            }

            if (liveDev != null)
            {
                liveDev.SetIsOnline(false);
            }

            FireDeviceLostEvent(new DaliDeviceAddress(args.LineEngineId,
                args.ProtocolType, args.ShortAddress, 255));

            __FireDeviceInfoEvent(
                DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.DeviceLost,
                args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);

            // A null anywhere along Interface, Device and Model yields null, which is handled the
            // same as a device missing from the model.
            var sysDevice = Interface?.Device?.Model?.GetDevice(args.DeviceId);
            if (sysDevice == null)
            {
                Log.Warn($"Device lost: {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
            }
            else
            {
                Log.Error(
                    $"Lost device '{sysDevice.Name}' {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
            }
        }

        private void __ProcessDeviceOnline(DaliDevicesEventArgs args)
        {
            // Sets the device online and refreshes its collision flag from the same event, then
            // raises a DeviceOnline state event.
            ILiveDaliDevice liveDev;

            lock (_syncRoot)
            {
                _liveDevices.TryGetValue(args.DeviceAddressKey, out liveDev);
            }

            if (liveDev != null)
            {
                liveDev.SetIsOnline(true);
                liveDev.SetIsCollision(args.IsCollisionDetected);
            }

            __FireDeviceInfoEvent(
                DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.DeviceOnline,
                args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);

            // An empty device id means no system device is linked, so the model lookup is skipped
            // and only the address is logged.
            if (args.DeviceId == Guid.Empty)
            {
                Log.Info($"Device online: {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
                return;
            }

            var sysDevice = Interface?.Device?.Model?.GetDevice(args.DeviceId);
            if (sysDevice == null)
            {
                Log.Info(
                    $"Device online: {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}, but it is not present in current model.");
            }
            else
            {
                Log.Info(
                    $"Online device '{sysDevice.Name}' {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
            }
        }

        private void __ProcessDeviceIsCollsion(DaliDevicesEventArgs args)
        {
            // Updates only the collision flag. The state event raised is the DeviceOnline
            // connection type, and the logging follows the same three cases as the online handler.
            ILiveDaliDevice liveDev;

            lock (_syncRoot)
            {
                _liveDevices.TryGetValue(args.DeviceAddressKey, out liveDev);
            }

            if (liveDev != null)
            {
                liveDev.SetIsCollision(args.IsCollisionDetected);
            }

            __FireDeviceInfoEvent(
                DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.DeviceOnline,
                args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);

            if (args.DeviceId == Guid.Empty)
            {
                Log.Info(
                    $"The collision status was recognized on {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
                return;
            }

            var sysDevice = Interface?.Device?.Model?.GetDevice(args.DeviceId);
            if (sysDevice == null)
            {
                Log.Info(
                    $"The collision status was recognized on {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}, but it is not present in current model.");
            }
            else
            {
                Log.Info(
                    $"The collision status was recognized on device '{sysDevice.Name}' {__GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress)}");
            }
        }

        private void __ProcessDeviceAddressedCollsion(DaliDevicesEventArgs args)
        {
            // An index collision sets the live device's wait-for-update flag from
            // IsCollisionDetected. Nothing is raised or logged.
            ILiveDaliDevice liveDev;

            lock (_syncRoot)
            {
                _liveDevices.TryGetValue(args.DeviceAddressKey, out liveDev);
            }

            if (liveDev != null)
            {
                liveDev.SetIsWaitForUpdate(args.IsCollisionDetected);
            }
        }

        private void OnDevicePropertyChanged(object sender, DaliDevicePropertyEventArgs e)
        {
            // Only EventOnChange events are handled here. The protocol type picks the handler:
            // Ballast, Display (which goes to the status handler) or Input. Other protocol types
            // are ignored.
            if (e.EventType != DaliDevicePropertyEventArgs.PropertyEventType.EventOnChange)
            {
                return;
            }

            switch (e.ProtocolType)
            {
                case DaliProtocolType.Ballast:
                    __ProcessPropertyChangedBallast(e);
                    break;
                case DaliProtocolType.Display:
                    __ProcessPropertyChangedStatus(e);
                    break;
                case DaliProtocolType.Input:
                    __ProcessPropertyChangedInputInstance(e);
                    break;
            }
        }
        private void OnLineEngineChanged(object sender, DaliLineEngineEventArgs e)
        {
            // Maps each engine event type to the line state of the same name. The scanning,
            // addressing and initializing phases copy Progress, Minimum and Maximum from the
            // event; the other states use zeros. Event types not listed change nothing.
            switch (e.EventType)
            {
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Connected:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Connected));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Disconnected:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Disconnected));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Scanning:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Scanning));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.ScanningBallasts:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.ScanningBallasts,
                        e.Progress.Progress,
                        e.Progress.Minimum, e.Progress.Maximum));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.ScanningInputs:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.ScanningInputs,
                        e.Progress.Progress,
                        e.Progress.Minimum, e.Progress.Maximum));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Addressing:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Addressing));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.AddressingBallasts:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.AddressingBallasts,
                        e.Progress.Progress,
                        e.Progress.Minimum, e.Progress.Maximum));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.AddressingInputs:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.AddressingInputs,
                        e.Progress.Progress,
                        e.Progress.Minimum, e.Progress.Maximum));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Initializing:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Initializing,
                        e.Progress.Progress,
                        e.Progress.Minimum, e.Progress.Maximum));
                    break;
                case DaliLineEngineEventArgs.DaliLineEngineEventType.Ready:
                    FireLineState(new DaliLineStateProgress(DaliLineStateProgress.LineState.Ready));
                    break;
            }
        }

        private void __ProcessPropertyChangedStatus(DaliDevicePropertyEventArgs args)
        {
            // Dispatches Display-protocol properties by id. The status byte becomes readable text
            // on the live device, identification colour becomes DeviceIndicate, a failed
            // random-address step becomes an error state, and lux and PIR motion become
            // data-collector samples.
            if (args.PropertyId == DaliDevicePropertyIds.PropIdStatus)
            {
                // The prefix starts with the device name when the model knows the id and continues
                // with the protocol label and ": ". The prefix is used in the log messages, while
                // strTemp becomes the device status.
                string status = string.Empty;

                var lDev = Interface?.Device?.Model?.GetDevice(args.DeviceId);
                if (lDev != null)
                {
                    status = $"Device '{lDev.Name}' ";
                }

                status = status + __GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress) + ": ";

                String strTemp = "";

                if (args.EventType ==
                    DaliDevicePropertyEventArgs.PropertyEventType.InvalidInput)
                {
                    strTemp = InvalidDeviceInputText;
                }
                else
                {
                    // Each recognised bit appends a phrase, separated by commas, and bit 0x01 also
                    // raises a LampFailure error event. For example, 0x21 gives "Lamp(s) failure,
                    // identification active" and one error event; 0x00, or only bits this code
                    // does not test, gives "OK".
                    byte daliStatus = (byte)args.Value;
                    if ((0x01 & daliStatus) != 0)
                    {
                        Log.ErrorFormat(status + "Lampe Fehlerhaft !");
                        strTemp = strTemp + "Lamp(s) failure";

                        __FireDeviceInfoEvent(
                            DaliDeviceErrorStateEventArgs.DeviceStateErrorType.LampFailure,
                            args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                    }

                    if ((0x04 & daliStatus) != 0)
                    {
                        Log.InfoFormat(status + "Control gear powered from emergency supply.");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "power from emergency supply";
                    }

                    if ((0x08 & daliStatus) != 0)
                    {
                        Log.WarnFormat(status + "Control gear powered from emergency supply during test.");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "power from emergency supplyduring test";
                    }

                    if ((0x20 & daliStatus) != 0)
                    {
                        Log.InfoFormat(status + "Control gear identification active");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "identification active";
                    }

                    if ((0x40 & daliStatus) != 0)
                    {
                        Log.Warn("Parameter out of range.");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "parameter out of range";
                    }

                    if (strTemp == "")
                    {
                        Log.InfoFormat(status + "OK.");
                        strTemp = strTemp + "OK";
                    }
                }

                // Without a model device there is no managed device to update, so the text is
                // dropped after logging.
                if (lDev == null)
                {
                    return;
                }

                // The status text is written to the live device reached through the devices
                // manager, not through _liveDevices.
                var device = _devicesManager.GetManagedDevice(lDev);
                if (device?.LiveDevice is ILiveDaliDevice liveDaliDevice)
                {
                    liveDaliDevice.DeviceStatus = strTemp;
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdArgbVisualization)
            {
                // Only the second component returned by UIntToArgb is sent on as the indicate
                // intensity, and the address uses instance 255.
                DaliGeneric.UIntToArgb((UInt32)args.Value, out var b, out var grnIntensity,
                    out var redIntensity, out var uvIntensity);
                FireDeviceIndicate(new DaliDeviceIndicateEventArgs(grnIntensity,
                    new DaliDeviceAddress(args.LineEngineId, args.ProtocolType,
                        args.ShortAddress, 255)));
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdRandomAddress)
            {
                // A random-address event is reported as CouldNotAssignShortAddress only when it is
                // flagged as invalid input; other events for this id are ignored.
                if (args.EventType == DaliDevicePropertyEventArgs.PropertyEventType.InvalidInput)
                {
                    __FireDeviceInfoEvent(
                        DaliDeviceErrorStateEventArgs.DeviceStateErrorType.CouldNotAssignShortAddress,
                        args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdLsLuxCurrent)
            {
                // Samples are pushed only for events tied to a system device. The boxed value is
                // unboxed straight to Int32, so it must actually hold an Int32.
                if (args.DeviceId != Guid.Empty)
                {
                    Int32 inLux = (Int32)args.Value;
                    _dataCollector.PushSensorData(args.DeviceId, TorverexSensorType.LightLuxCurrent, 0, _dateTimeProvider.Now, inLux);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdPirMotion)
            {
                if (args.DeviceId != Guid.Empty)
                {
                    // Each motion event with a device id adds one to the counter shared by the
                    // whole line and pushes the new total.
                    _motionCounter++;
                    _dataCollector.PushSensorData(args.DeviceId, TorverexSensorType.MovementCounter, 0, _dateTimeProvider.Now, _motionCounter);
                }
            }
        }

        private void __ProcessPropertyChangedInputInstance(DaliDevicePropertyEventArgs args)
        {
            // Matches on BasePropertyId, so one branch covers the same property for every instance
            // number; most branches also require a specific value type. Each branch looks the
            // device up by protocol, address and instance number and applies the converted value.
            // A missing device is skipped, but the explicit casts require any device found to
            // implement the cast interface.
            if (args.BasePropertyId == DaliDevicePropertyIds.PropIdArgbVisualization)
            {
                // Here both of the first two components must be 255 to send an intensity of 255;
                // anything else sends 0. For example, 255 and 128 send 0.
                DaliGeneric.UIntToArgb(Convert.ToUInt32(args.Value), out var redIntensity, out var grnIntensity,
                    out var uvIntensity, out var b);
                FireDeviceIndicate(new DaliDeviceIndicateEventArgs(
                    redIntensity == 255 && grnIntensity == 255 ? (UInt32)255 : 0,
                    new DaliDeviceAddress(args.LineEngineId, args.ProtocolType,
                        args.ShortAddress, args.InstanceNo)));
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceValuePollRateInMs
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
            {
                // The engine reports milliseconds and the live instance takes seconds. Integer
                // division drops the remainder, so 2500 ms becomes 2 s, while
                // __AddAttributeKeyValues multiplies by 1000 on the way out.
                var value = (UInt32)args.Value;

                var liveDaliInputInstance = (ILiveDaliInputInstance)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputInstance != null)
                {
                    liveDaliInputInstance.SetValuePollRateInSeconds((Int32)(value / 1000));
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceResolution &&
                     args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var value = Convert.ToUInt32(args.Value);

                var liveDaliInputInstance = (ILiveDaliInputInstance)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputInstance != null)
                {
                    liveDaliInputInstance.SetResolution((Int32)value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceEventFilter
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
            {
                // The event filter is a bit mask. The whole value is stored on the instance, then
                // split into separate event switches: bits 0-7 for push buttons, bits 0-4 for
                // occupancy sensors. For example, 0x05 on a push button enables only the released
                // (bit 0) and short-press (bit 2) events.
                var eventFilter = Convert.ToUInt32(args.Value);

                var liveDaliInputInstance = (ILiveDaliInputInstance)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputInstance != null)
                {
                    liveDaliInputInstance.SetEventFilter((Int32)eventFilter);
                }

                // A push button returns after its eight switches, so the occupancy-sensor check
                // below is reached only for other instance kinds.
                if (liveDaliInputInstance is ILiveDaliInputPushButton liveDaliInputPushButton)
                {
                    liveDaliInputPushButton.SetEnableButtonReleasedEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 0));
                    liveDaliInputPushButton.SetEnableButtonPressedEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 1));
                    liveDaliInputPushButton.SetEnableShortPressEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 2));
                    liveDaliInputPushButton.SetEnableDoublePressEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 3));
                    liveDaliInputPushButton.SetEnableLongPressStartEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 4));
                    liveDaliInputPushButton.SetEnableLongPressRepeatEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 5));
                    liveDaliInputPushButton.SetEnableLongPressStopEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 6));
                    liveDaliInputPushButton.SetEnableButtonStuckFreeEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 7));
                    return;
                }

                if (liveDaliInputInstance is ILiveDaliInputOccupancySensor liveDaliInputOccupancySensor)
                {
                    liveDaliInputOccupancySensor.SetEnableOccupiedEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 0));
                    liveDaliInputOccupancySensor.SetEnableVacantEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 1));
                    liveDaliInputOccupancySensor.SetEnableRepeatEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 2));
                    liveDaliInputOccupancySensor.SetEnableMovementEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 3));
                    liveDaliInputOccupancySensor.SetEnableNoMovementEvent(
                        DaliGeneric.IsBitSet((Int32)eventFilter, 4));
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceEventPriority
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var eventPriority = Convert.ToByte(args.Value);

                var liveDaliInputInstance = (ILiveDaliInputInstance)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputInstance != null)
                {
                    liveDaliInputInstance.SetEventPriority((Int32)eventPriority);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdMemoryBanksInfo
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.String)
            {
                // Update memory banks value in DALI device.

                var liveDaliInputDevice = (ILiveDaliInputDevice)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputDevice != null)
                {
                    liveDaliInputDevice.SetValueMemoryBanks((String)args.Value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdGtin
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.UInt64)
            {
                // Update GTIN value in DALI device.

                var liveDaliInputDevice = (ILiveDaliInputDevice)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputDevice != null)
                {
                    liveDaliInputDevice.SetValueGtin((UInt64)args.Value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstancePbShortTimerTarget
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
            {
                // The short and double press targets are converted to Int32 and passed on without
                // scaling.
                var shortTime = Convert.ToInt32(args.Value);

                var liveDaliInputPushButton = (ILiveDaliInputPushButton)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputPushButton != null)
                {
                    liveDaliInputPushButton.SetShortTimer(shortTime);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstancePbDoubleTimerTarget
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
            {
                var doubleTime = Convert.ToInt32(args.Value);

                var liveDaliInputPushButton = (ILiveDaliInputPushButton)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputPushButton != null)
                {
                    liveDaliInputPushButton.SetDoubleTimer(doubleTime);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstancePbRepeatTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // The repeat timer arrives in steps of 20 and is multiplied back up, so 5 becomes
                // 100. __AddAttributeKeyValues divides by 20 on the way out.
                var repeatTime = Convert.ToByte(args.Value);

                var liveDaliInputPushButton = (ILiveDaliInputPushButton)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputPushButton != null)
                {
                    liveDaliInputPushButton.SetRepeatTimer(repeatTime * 20);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstancePbStuckTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // The stuck timer is passed through unscaled, matching the unscaled byte written
                // by __AddAttributeKeyValues.
                var stuckTime = Convert.ToByte(args.Value);

                var liveDaliInputPushButton = (ILiveDaliInputPushButton)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputPushButton != null)
                {
                    liveDaliInputPushButton.SetStuckTimer(stuckTime);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceAbIsSwitch
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var value = Convert.ToByte(args.Value);

                // Zero means rotary mode; any other value means switch mode.
                DaliStdInputAbsoluteMode mode = value == 0 ? DaliStdInputAbsoluteMode.Rotary : DaliStdInputAbsoluteMode.Switch;

                var liveDaliInputAbsolute = (ILiveDaliInputAbsolute)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputAbsolute != null)
                {
                    liveDaliInputAbsolute.SetMode(mode);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceAbDeadtimeTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // Absolute-input dead time arrives in steps of 0.05 and is multiplied back, so 10
                // becomes 0.5. The outgoing side multiplies by 1000 and divides by 50, which is
                // the same step.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputAbsolute = (ILiveDaliInputAbsolute)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputAbsolute != null)
                {
                    liveDaliInputAbsolute.SetDeadtimeTimer(value * 0.05);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceAbReportTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // Report timers for absolute inputs, occupancy sensors and light sensors are
                // passed through unscaled, matching the unscaled outgoing values.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputAbsolute = (ILiveDaliInputAbsolute)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                    args.ShortAddress, args.InstanceNo);

                if (liveDaliInputAbsolute != null)
                {
                    liveDaliInputAbsolute.SetReportTimer(value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceOsDeadtimeTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // Occupancy-sensor dead time uses the same 0.05 step: 20 becomes 1.0.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputOccupancySensor =
                    (ILiveDaliInputOccupancySensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputOccupancySensor != null)
                {
                    liveDaliInputOccupancySensor.SetDeadtimeTimer(value * 0.05);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceOsReportTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var value = Convert.ToByte(args.Value);

                var liveDaliInputOccupancySensor =
                    (ILiveDaliInputOccupancySensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputOccupancySensor != null)
                {
                    liveDaliInputOccupancySensor.SetReportTimer(value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceOsHoldTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // The hold timer arrives in steps of 10, so 30 becomes 300. The outgoing side
                // multiplies by 0.1.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputOccupancySensor =
                    (ILiveDaliInputOccupancySensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputOccupancySensor != null)
                {
                    liveDaliInputOccupancySensor.SetHoldTimer(value * 10);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceLsDeadtimeTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // Light-sensor dead time uses the same 0.05 step; the outgoing side divides by
                // 0.05.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputLightSensor =
                    (ILiveDaliInputLightSensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputLightSensor != null)
                {
                    liveDaliInputLightSensor.SetDeadtimeTimer(value * 0.05);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceLsReportTimer
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var value = Convert.ToByte(args.Value);

                var liveDaliInputLightSensor =
                    (ILiveDaliInputLightSensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputLightSensor != null)
                {
                    liveDaliInputLightSensor.SetReportTimer(value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceLsHysteresis
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // Hysteresis and its minimum are passed through as bytes without scaling, as
                // __AddAttributeKeyValues sends them.
                var value = Convert.ToByte(args.Value);

                var liveDaliInputLightSensor =
                    (ILiveDaliInputLightSensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputLightSensor != null)
                {
                    liveDaliInputLightSensor.SetHysteresis(value);
                }
            }
            else if (args.BasePropertyId == DaliDevicePropertyIds.PropIdInpInstanceLsHysteresisMin
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                var value = Convert.ToByte(args.Value);

                var liveDaliInputLightSensor =
                    (ILiveDaliInputLightSensor)__GetLiveDeviceAsDaliInput(args.ProtocolType,
                        args.ShortAddress, args.InstanceNo);

                if (liveDaliInputLightSensor != null)
                {
                    liveDaliInputLightSensor.SetHysteresisMin(value);
                }
            }
        }

        private void __ProcessPropertyChangedBallast(DaliDevicePropertyEventArgs args)
        {
            // Dispatches Ballast properties by id. The status byte becomes text plus error,
            // warning and connection events. Levels are converted to percent using the ballast's
            // current dimming curve. Colour temperatures arrive in mirek and are stored in Kelvin,
            // and power and luminance values go to the data collector.
            if (args.PropertyId == DaliDevicePropertyIds.PropIdStatusError)
            {
                string status = string.Empty;

                var lDev = Interface?.Device?.Model?.GetDevice(args.DeviceId);
                if (lDev != null)
                {
                    status = $"Device '{lDev.Name}' ";
                }

                status = status + __GetDeviceProtocolTypeAsText(args.ProtocolType, args.ShortAddress) + ": ";

                String strTemp = "";

                if (args.EventType ==
                    DaliDevicePropertyEventArgs.PropertyEventType.InvalidInput)
                {
                    strTemp = InvalidDeviceInputText;
                }
                else
                {
                    // Bits 0x01 and 0x02 raise error events, 0x40 a warning and 0x80 a DeviceSlave
                    // connection event, while 0x20 only adds text. For example, 0x41 gives
                    // "Battery error, parameter out of range" with one error event and one warning
                    // event.
                    byte daliStatus = (byte)args.Value;
                    if ((0x01 & daliStatus) != 0)
                    {
                        Log.ErrorFormat($"{status}Batteryerror");
                        strTemp = strTemp + "Battery error";

                        __FireDeviceInfoEvent(
                            DaliDeviceErrorStateEventArgs.DeviceStateErrorType.BatteryError,
                            args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                    }

                    if ((0x02 & daliStatus) != 0)
                    {
                        Log.ErrorFormat($"{status}Battery fully discharged");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "battery fully discharged";

                        __FireDeviceInfoEvent(
                            DaliDeviceErrorStateEventArgs.DeviceStateErrorType.BatteryFullyDischarged,
                            args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                    }

                    if ((0x20 & daliStatus) != 0)
                    {
                        Log.InfoFormat($"{status}Identification active");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "identification active";
                    }

                    //Warnings --------------------------------------------
                    if ((0x40 & daliStatus) != 0)
                    {
                        Log.Warn("Parameter out of range.");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "parameter out of range";

                        __FireDeviceInfoEvent(
                            DaliDeviceWarningStateEventArgs.DeviceStateWarningType.ParameterOutsideRange,
                            args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                    }

                    if ((0x80 & daliStatus) != 0)
                    {
                        Log.InfoFormat($"{status}Slave Silent");
                        if (strTemp != "")
                        {
                            strTemp = strTemp + ", ";
                        }

                        strTemp = strTemp + "slave silent";

                        __FireDeviceInfoEvent(
                            DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.DeviceSlave,
                            args.DeviceId, LineId, args.ProtocolType, args.ShortAddress);
                    }

                    if (strTemp == "")
                    {
                        Log.InfoFormat($"{status}OK.");
                        strTemp = strTemp + "OK";
                    }
                }

                if (lDev == null || strTemp.Length <= 0)
                {
                    return;
                }

                // The status text goes to the live device that the devices manager holds for the
                // model device.
                var device = _devicesManager.GetManagedDevice(lDev);
                if (device?.LiveDevice is ILiveDaliDevice liveDaliDevice)
                {
                    liveDaliDevice.DeviceStatus = strTemp;
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdTargetLevel)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        // The conversion uses the live ballast's DimmingCurve as currently set, so
                        // the same arc byte can give different percentages on ballasts with
                        // different curves.
                        liveBallast.SetBallastTargetLevel(
                            DaliGeneric.ConvertArcByteToPercent(liveBallast.DimmingCurve,
                                (byte)args.Value, false));
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdValuesInitialized)
            {
                // Any value of 1 or more marks the device values as initialised in DaliManager.
                // Zero leaves the flag as it is; this handler only ever passes true.
                if ((byte)args.Value >= 1)
                {
                    _daliManager.SetVirtualDeviceValuesInitialized(args.DeviceId, true);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt6SupportDimmingCurves
                     && args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
            {
                // For the support flags, any non-zero byte means supported.
                var haveSupport = (byte)args.Value;

                var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                if (liveBallast != null)
                {
                    liveBallast.SetDt6DimmingCurveSupport(haveSupport != 0);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt8SupportColorTemperature)
            {
                var haveSupport = (byte)args.Value;

                var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                if (liveBallast != null)
                {
                    liveBallast.SetDt8ColorTemperatureSupport(haveSupport != 0);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt8SupportColorRgb)
            {
                var haveSupport = (byte)args.Value;

                var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                if (liveBallast != null)
                {
                    liveBallast.SetDt8ColorRgbSupport(haveSupport != 0);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdElectricPowerCurrent)
            {
                if (args.DeviceId != Guid.Empty)
                {
                    // The boxed value must be a Double. It is pushed unchanged under the device
                    // id, and only when the event has a system device.
                    double powerPercent = (Double)args.Value;
                    _dataCollector.PushSensorData(args.DeviceId, TorverexSensorType.ElectricPowerCurrent, 0, _dateTimeProvider.Now, powerPercent);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdLuminancePercentCurrent)
            {
                if (args.DeviceId != Guid.Empty)
                {
                    double powerPercent = (Double)args.Value;
                    _dataCollector.PushSensorData(args.DeviceId, TorverexSensorType.LightLuminenceCurrent, 0, _dateTimeProvider.Now, powerPercent);
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdMemberOfGroups)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
                {
                    // Group membership and the fade settings are cast directly from the boxed
                    // value to their types before being applied to the live ballast.
                    var member = (DaliBallastMemberOfGroups)args.Value;

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetIsMemberOfGroups(member);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdFadeTime)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var ft = (DaliBallastFadeTime)args.Value;

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastFadeTime(ft);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdFadeRate)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var fr = (DaliBallastFadeRate)args.Value;

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastFadeRate(fr);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdMinLevel)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastMinLevel(DaliGeneric.ConvertArcByteToPercent(liveBallast.DimmingCurve,
                            (byte)args.Value, false));
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdMaxLevel)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastMaxLevel(DaliGeneric.ConvertArcByteToPercent(liveBallast.DimmingCurve,
                            (byte)args.Value, false));
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdPowerOnLevel)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        // Power-on and system-failure levels pass true as the last conversion
                        // argument, while target, minimum and maximum levels pass false.
                        liveBallast.SetBallastPowerOnLevel(DaliGeneric.ConvertArcByteToPercent(
                            liveBallast.DimmingCurve,
                            (byte)args.Value, true));
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdSystemFailureLevel)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastSystemFailureLevel(DaliGeneric.ConvertArcByteToPercent(
                            liveBallast.DimmingCurve,
                            (byte)args.Value,
                            true));
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt6DimmingCurve)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint16)
                {
                    var dimmCurveType = (DaliBallastDimmingCurveType)args.Value;

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastDimmingCurve(dimmCurveType);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt8ColorTemperatureTc)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
                {
                    var mirek = (uint)args.Value;
                    // Mirek is one million divided by Kelvin, so the warmest point has the highest
                    // mirek and the lowest Kelvin. That is why Warmest feeds the minimum Kelvin
                    // setter and Coolest the maximum.
                    var kelvin = DaliGeneric.MirekToKelvin(mirek);

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastTargetColorTemperatureKelvin((int)kelvin);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt8ColorTemperatureTcWarmest)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
                {
                    var mirek = (uint)args.Value;
                    var kelvin = DaliGeneric.MirekToKelvin(mirek);

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastMinColorTemperatureKelvin((int)kelvin);
                    }
                }
            }
            else if (args.PropertyId == DaliDevicePropertyIds.PropIdDt8ColorTemperatureTcCoolest)
            {
                if (args.ValueType == DaliDevicePropertyEventArgs.PropertyValueType.Uint32)
                {
                    var mirek = (uint)args.Value;
                    var kelvin = DaliGeneric.MirekToKelvin(mirek);

                    var liveBallast = __GetLiveDeviceAsDaliBallast(args.ProtocolType, args.ShortAddress);
                    if (liveBallast != null)
                    {
                        liveBallast.SetBallastMaxColorTemperatureKelvin((int)kelvin);
                    }
                }
            }
        }

        private void OnInterfaceOnlineChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<Boolean> e)
        {
            // Connects the engine when the interface goes online and disconnects it otherwise. A
            // LineNo in 0..254 is passed as the line byte; anything else, including the initial
            // -1, becomes 255. For example, LineNo 3 connects with 3.
            if (e.NewValue)
            {
                Log.Debug("New state: " + e.NewValue + " for line " + LineEngine.Id.ToString());
                LineEngine.Connect((LineNo >= 0 && LineNo < 255) ? (byte)LineNo : (byte)255);
            }
            else
            {
                Log.Debug("New state: " + e.NewValue + " for line " + LineEngine.Id.ToString());
                LineEngine.Disconnect();
            }
        }
        private ILiveDaliDevice __GetLiveDevice(DaliProtocolType protType, byte addr,
            byte instNo = 255)
        {
            // All three lookup helpers default to instance 255 and return null for a missing key.
            // The typed variants below also return null when the device found is of another kind.
            uint key = DaliDevicesEventArgs.ToDeviceAddressKey(protType, addr, instNo);

            lock (_syncRoot)
            {
                if (_liveDevices.TryGetValue(key, out var device))
                {
                    return device;
                }
            }

            return null;
        }

        private ILiveDaliBallast __GetLiveDeviceAsDaliBallast(DaliProtocolType protType, byte addr,
            byte instNo = 255)
        {
            uint key = DaliDevicesEventArgs.ToDeviceAddressKey(protType, addr, instNo);

            lock (_syncRoot)
            {
                if (_liveDevices.TryGetValue(key, out var device))
                {
                    if (device is ILiveDaliBallast ballast)
                    {
                        return ballast;
                    }
                }
            }

            return null;
        }

        private ILiveDaliInput __GetLiveDeviceAsDaliInput(DaliProtocolType protType, byte addr,
            byte instNo = 255)
        {
            uint key = DaliDevicesEventArgs.ToDeviceAddressKey(protType, addr, instNo);

            lock (_syncRoot)
            {
                if (_liveDevices.TryGetValue(key, out var device))
                {
                    if (device is ILiveDaliInput daliInput)
                    {
                        return daliInput;
                    }
                }
            }

            return null;
        }

        private static void __AddAttributeKeyValues(DaliManager daliManager, ISystemDevice device, IAttributeAccessorBase attributeAccessorBase, Byte instanceNo, ref List<DaliKeyValuePair> daliKeyValuePairs)
        {
            // Turns one system-device attribute into engine key/value pairs, chosen by the device
            // type and the attribute's identifier; an attribute the device type does not map adds
            // nothing. Some values are scaled and clamped into byte ranges, scene definitions
            // expand into sets of 16 entries, and event-enable flags are rebuilt into a single
            // filter mask that replaces any earlier one in the list. A null device or attribute
            // leaves the list unchanged.
            if (device == null || attributeAccessorBase == null )
            {
                return;
            }
            if (device.Type == DaliBallastType.DaliBallast)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliBallastType.AttributeDimmingCurve.Identifier)
                {
                    // A dimming-curve change also adds IsPropertyChangedEnabled set to true to the
                    // same list.
                    daliKeyValuePairs.Add(new DaliKeyValuePair("IsPropertyChangedEnabled", true));
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastDimmingCurveType",
                        (Byte)attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeFadeRate
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastFadeRate",
                        (Byte)attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeFadeTime
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastFadeTime",
                        (Byte)attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeMinLevel.Identifier)
                {
                    // Levels are passed as the boxed attribute value without conversion, unlike
                    // the Byte casts used for the curve, fade rate and fade time.
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastMinLevel",
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeMaxLevel.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastMaxLevel",
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeSystemFailureLevel
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastSystemFailureLevel",
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributePowerOnLevel.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("BallastPowerOnLevel",
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeSceneDefinition.Identifier)
                {
                    var daliDeviceSceneDefinition = (DaliDeviceSceneDefinition)attributeAccessorBase.GetValue();
                    // Sixteen scene values are written first, under BallastSceneValue0..15. A
                    // colour type then appends another 16 entries under the same names, so the
                    // list holds two entries per name for those ballasts. SceneValues, and the
                    // hue, saturation and temperature arrays used below, need at least 16
                    // elements.
                    if (daliDeviceSceneDefinition.SceneValues != null)
                    {
                        for (int pos = 0; pos < 16; pos++)
                        {
                            var name = $"BallastSceneValue{pos.ToString()}";
                            daliKeyValuePairs.Add(new DaliKeyValuePair(name,
                                daliDeviceSceneDefinition.SceneValues[pos]));
                        }

                        var colorType =
                            device.GetAttribute<DaliBallastColor>(DaliBallastType
                                .AttributeColorType);
                        if (colorType != null)
                        {
                            // None and the two single-CCT types add nothing more. Each of the
                            // other three types encodes a colour per scene.
                            switch (colorType.Value)
                            {
                                case DaliBallastColor.None:
                                case DaliBallastColor.MirekSingleCCT:
                                case DaliBallastColor.KelvinSingleCCT:
                                    break;
                                case DaliBallastColor.MirekHSL:
                                    for (int pos = 0; pos < 16; pos++)
                                    {
                                        var name = $"BallastSceneValue{pos.ToString()}";

                                        // A negative scene value yields UInt16.MaxValue instead of
                                        // a colour. Other scenes send the scene temperature
                                        // converted from Kelvin to mirek.
                                        UInt32 mirek = daliDeviceSceneDefinition.SceneValues[pos] < 0
                                            ? UInt16.MaxValue
                                            : DaliGeneric.KelvinToMirek(daliDeviceSceneDefinition.SceneTemperatures[pos]);

                                        daliKeyValuePairs.Add(new DaliKeyValuePair(name, mirek));
                                    }

                                    break;
                                case DaliBallastColor.HslRgbw:
                                    for (int pos = 0; pos < 16; pos++)
                                    {
                                        var name = $"BallastSceneValue{pos.ToString()}";

                                        // HSL percentages are packed into one UInt32 by
                                        // HslPercentToRgb, and negative scene values give
                                        // UInt32.MaxValue.
                                        UInt32 val = daliDeviceSceneDefinition.SceneValues[pos] < 0
                                            ? UInt32.MaxValue
                                            : DaliGeneric.HslPercentToRgb(
                                                daliDeviceSceneDefinition.SceneHues[pos],
                                                daliDeviceSceneDefinition
                                                    .SceneSaturations[pos],
                                                daliDeviceSceneDefinition.SceneValues[pos]);

                                        daliKeyValuePairs.Add(new DaliKeyValuePair(name, val));
                                    }

                                    break;
                                case DaliBallastColor.HslRgbw4:
                                    for (int pos = 0; pos < 16; pos++)
                                    {
                                        var name = $"BallastSceneValue{pos.ToString()}";

                                        UInt32 val = UInt32.MaxValue;
                                        if (daliDeviceSceneDefinition.SceneValues[pos] >= 0)
                                        {
                                            double tmpR;
                                            double tmpG;
                                            double tmpB;
                                            double tmpW;

                                            // Hue is scaled from degrees (0..360), and saturation
                                            // and value from percent, to the 0..1 range passed to
                                            // HslToRgbw.
                                            DaliGeneric.HslToRgbw(
                                                daliDeviceSceneDefinition.SceneHues[
                                                    pos] /
                                                360.0, daliDeviceSceneDefinition.SceneSaturations[pos] /
                                                       100.0,
                                                daliDeviceSceneDefinition.SceneValues[pos] /
                                                100.0,
                                                out tmpR,
                                                out tmpG, out tmpB, out tmpW);

                                            // The white channel from HslToRgbw is replaced by 1
                                            // minus the saturation fraction, kept within 0..1 by
                                            // CorrectValueByMinMax. For example, saturation 40
                                            // gives 0.6.
                                            tmpW = DaliGeneric.CorrectValueByMinMax(
                                                1.0 - daliDeviceSceneDefinition.SceneSaturations[
                                                          pos] / 100.0, 0.0, 1.0);

                                            // Each channel is scaled to 0..254 and truncated by
                                            // the byte cast before packing. For example, 0.6 × 254
                                            // = 152.4 becomes 152.
                                            val = DaliGeneric.RgbwToUInt((byte)(tmpR * 254.0),
                                                (byte)(tmpG * 254.0),
                                                (byte)(tmpB * 254.0), (byte)(tmpW * 254.0));
                                        }

                                        daliKeyValuePairs.Add(new DaliKeyValuePair(name, val));
                                    }

                                    break;
                            }
                        }
                    }
                }

                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeElectricPowerLightOff.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.PropIdElectricPowerLightOff,
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeElectricPowerMin.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.PropIdElectricPowerMin,
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeElectricPowerMax.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.PropIdElectricPowerMax,
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeColorType.Identifier)
                {
                    // The colour type sets three flags. MirekOnly turns Tc resend on and sets the
                    // support flags to 1. The two CIE 1931 RGB types set the RGBW interpretation
                    // mode (1 for RGBW, 0 for RGB), turn Tc resend on and set the support flags to
                    // 3. Every other type turns Tc resend off.
                    var supportsColor = true;

                    if ((DaliBallastColorType)attributeAccessorBase.GetValue() ==
                        DaliBallastColorType.MirekOnly)
                    {
                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .IsDt8TcResendEnabled,
                            true));
                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .GeneralSupportFlags,
                            (byte)1));
                        supportsColor = false;
                    }
                    else if ((DaliBallastColorType)attributeAccessorBase.GetValue() ==
                             DaliBallastColorType.RgbCIE1931 ||
                             (DaliBallastColorType)attributeAccessorBase.GetValue() ==
                             DaliBallastColorType.RgbwCIE1931)
                    {
                        bool useRgbw =
                            (DaliBallastColorType)attributeAccessorBase
                                .GetValue() ==
                            DaliBallastColorType.RgbwCIE1931;
                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .PropIdDt8ColorRgbwInterpretationMode,
                            (byte)(useRgbw ? 1 : 0)));

                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .IsDt8TcResendEnabled,
                            true));
                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .GeneralSupportFlags,
                            (byte)3));
                        supportsColor = false;
                    }

                    if (supportsColor)
                    {
                        daliKeyValuePairs.Add(new DaliKeyValuePair(
                            DaliDevicePropertyIds
                                .IsDt8TcResendEnabled,
                            false));
                    }

                    // The same boxed value is cast to DaliBallastColor and converted. The result
                    // is sent as DeviceSupports and recorded in DaliManager for the device id.
                    var colorType = DaliBallastColorConvert
                        .ConvertToDaliBallastColorType((DaliBallastColor)attributeAccessorBase.GetValue());
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds
                            .DeviceSupports, (byte)colorType));

                    daliManager.UpdateVirtualDeviceColorType(device.ID, colorType, true);
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeColorTemperatureMin.Identifier)
                {
                    // Colour temperature limits are sent as UInt32 values produced by
                    // Convert.ToUInt32.
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.Dt8TemperatureTcTcMin,
                        Convert.ToUInt32(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliBallastType.AttributeColorTemperatureMax.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.Dt8TemperatureTcTcMax,
                        Convert.ToUInt32(attributeAccessorBase.GetValue())));
                }
            }
            else if (device.Type == DaliOsmInputTypes.DaliButton)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliOsmInputTypes.AttributeInpIsPlugAndPlay.Identifier)
                {
                    // For the OSM input types, Boolean attributes are sent as the bytes 1 or 0.
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpIsPlugAndPlay",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeBtnShortPress
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPushButtonIsShortPressEventEnabled",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeBtnLongPress
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPushButtonIsLongPressEventEnabled",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeBtnDoublePress
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPushButtonIsDoublePressEventEnabled",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeBtnSwitch.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPushButtonInstanceIsSwitchEnabled",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
            }
            else if (device.Type == DaliOsmInputTypes.DaliPir)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliOsmInputTypes.AttributeInpIsPlugAndPlay.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpIsPlugAndPlay",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributePirBlockTimeMin
                             .Identifier)
                {
                    // PIR block times are sent as bytes through Convert.ToByte, which rounds a
                    // fractional value to the nearest whole number.
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPirInstancePirTimeMin",
                        Convert.ToByte(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributePirBlockTimeMax
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpPirInstancePirTimeMax",
                        Convert.ToByte(attributeAccessorBase.GetValue())));
                }
            }
            else if (device.Type == DaliOsmInputTypes.DaliLightSensor)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliOsmInputTypes.AttributeInpIsPlugAndPlay
                        .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpIsPlugAndPlay",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeLsLuxMin
                             .Identifier)
                {
                    // Lux limits are sent as Int32 and the delta as a byte. The warm-up minimum is
                    // sent as Double and the maximum as Byte.
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorLuxMin",
                        Convert.ToInt32(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeLsLuxMax
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorLuxMax",
                        Convert.ToInt32(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeLsDelta.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorDelta",
                        Convert.ToByte(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeLsSendTimeMin
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorWarmupTimeMin",
                        Convert.ToDouble(attributeAccessorBase.GetValue())));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliOsmInputTypes.AttributeLsSendTimeMax
                             .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorWarmupTimeMax",
                        Convert.ToByte(attributeAccessorBase.GetValue())));
                }

                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliOsmInputTypes.AttributeLsHighResolution
                        .Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair("InpLightSensorHighResolution",
                        (byte)((Boolean)attributeAccessorBase.GetValue() ? 1 : 0)));
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputDevice)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputDeviceType.AttributeMemoryBanks.Identifier)
                {
                    // Memory banks use a plain property id with no instance number.
                    daliKeyValuePairs.Add(new DaliKeyValuePair(DaliDevicePropertyIds.PropIdMemoryBanks,
                        attributeAccessorBase.GetValue()));
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputGeneric)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputGenericType.AttributeValuePollRateInSeconds.Identifier)
                {
                    // Instance properties are keyed with CreatePropIdInpInstanceId for the
                    // device's instance number. Poll rate goes out in milliseconds, so 5 seconds
                    // becomes 5000. The boxed value must be a UInt32 for the cast.
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceValuePollRateInMs),
                        ((UInt32)attributeAccessorBase.GetValue()) * 1000));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputGenericType.AttributeEventFilter.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceEventFilter),
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputGenericType.AttributeEventPriority.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceEventPriority),
                        attributeAccessorBase.GetValue()));
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputLightSensor)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputLightSensorType.AttributeHysteresis.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceLsHysteresis),
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputLightSensorType.AttributeHysteresisMin.Identifier)
                {
                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceLsHysteresisMin),
                        attributeAccessorBase.GetValue()));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputLightSensorType.AttributeReportTimer.Identifier)
                {
                    // The report timer is converted to a number, passed through DaliGeneric.Limit
                    // with bounds 0 and 255, and rounded by Convert.ToByte.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            Convert.ToDouble(attributeAccessorBase.GetValue())));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceLsReportTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputLightSensorType.AttributeDeadtimeTimer.Identifier)
                {
                    // Dead time goes out in steps of 0.05 under the same bounds, so 0.5 gives 10
                    // and 0.52 gives 10.4, which rounds to 10.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue() / 0.05));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceLsDeadtimeTimer),
                        timerValue));
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputAbsolute)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputAbsoluteType.AttributeReportTimer.Identifier)
                {
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue()));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceAbReportTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputAbsoluteType.AttributeDeadtimeTimer.Identifier)
                {
                    // Multiplying by 1000 and dividing by 50 gives the same 0.05 step as the light
                    // sensor; 0.25 gives 5.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue() * 1000 / 50.0));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceAbDeadtimeTimer),
                        timerValue));
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputOccupancySensor)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputOccupancySensorType.AttributeHoldTimer.Identifier)
                {
                    // The hold timer goes out in steps of 10, so 300 gives 30. A value of 3000
                    // would give 300, which the 0..255 bound reduces to 255.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue() * 0.1));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceOsHoldTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeReportTimer.Identifier)
                {
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue()));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceOsReportTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeDeadtimeTimer.Identifier)
                {
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (Double)attributeAccessorBase.GetValue() * 1000 / 50.0));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceOsDeadtimeTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeEnableOccupiedEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeEnableVacantEvent.Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeEnableRepeatEvent.Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeEnableMovementEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputOccupancySensorType.AttributeEnableNoMovementEvent.Identifier)
                {
                    // Whichever enable flag changed, the mask is rebuilt from all five current
                    // attribute values: occupied 1, vacant 2, repeat 4, movement 8, no-movement
                    // 16. For example, occupied plus movement gives 9.
                    var product = (UInt32)((((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputOccupancySensorType
                                                       .AttributeEnableOccupiedEvent) ? 1 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputOccupancySensorType
                                                       .AttributeEnableVacantEvent) ? 2 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputOccupancySensorType
                                                       .AttributeEnableRepeatEvent) ? 4 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputOccupancySensorType
                                                       .AttributeEnableMovementEvent) ? 8 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputOccupancySensorType
                                                       .AttributeEnableNoMovementEvent) ? 16 : 0));

                    var newData = new DaliKeyValuePair(DaliDevicePropertyIds
                        .CreatePropIdInpInstanceId(instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceEventFilter), product);

                    // Removes the first earlier filter entry with the same key, so a full
                    // configuration built from several enable attributes ends with one filter
                    // entry: the last one built.
                    for (int pos = 0; pos < daliKeyValuePairs.Count; pos++)
                    {
                        var tmpData = daliKeyValuePairs[pos];

                        if (tmpData.Key == newData.Key)
                        {
                            daliKeyValuePairs.RemoveAt(pos);
                            break;
                        }
                    }

                    daliKeyValuePairs.Add(newData);
                }
            }
            else if (device.Type == DaliStdInputTypes.DaliStdInputPushButton)
            {
                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputPushButtonType.AttributeShortTimer.Identifier)
                {
                    // The short timer is bounded to 0..5100 and the double timer to 0..2000, and
                    // both are sent as UInt32.
                    var timerValue =
                        Convert.ToUInt32(DaliGeneric.Limit<Double>(0, 5100,
                            (uint)attributeAccessorBase.GetValue()));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstancePbShortTimerTarget),
                        timerValue));
                }

                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputPushButtonType.AttributeDoubleTimer.Identifier)
                {
                    var timerValue =
                        Convert.ToUInt32(DaliGeneric.Limit<Double>(0, 2000,
                            (uint)attributeAccessorBase.GetValue()));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstancePbDoubleTimerTarget),
                        timerValue));
                }

                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputPushButtonType.AttributeRepeatTimer.Identifier)
                {
                    // Integer division by 20 happens before the bound, so 110 gives 5.
                    // __ProcessPropertyChangedInputInstance multiplies by 20, so 110 comes back as
                    // 100.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<Double>(0, 255,
                            (uint)attributeAccessorBase.GetValue() / 20));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstancePbRepeatTimer),
                        timerValue));
                }

                if (attributeAccessorBase.Descriptor.Identifier ==
                    DaliStdInputPushButtonType.AttributeStuckTimer.Identifier)
                {
                    // The stuck timer is bounded with the UInt32 overload of Limit and sent
                    // unscaled as a byte.
                    var timerValue =
                        Convert.ToByte(DaliGeneric.Limit<UInt32>(0, 255,
                            (uint)attributeAccessorBase.GetValue()));

                    daliKeyValuePairs.Add(new DaliKeyValuePair(
                        DaliDevicePropertyIds.CreatePropIdInpInstanceId(
                            instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstancePbStuckTimer),
                        timerValue));
                }
                else if (attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableButtonReleasedEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableButtonPressedEvent.Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableShortPressEvent.Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableDoublePressEvent.Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableLongPressStartEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableLongPressRepeatEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableLongPressStopEvent
                             .Identifier ||
                         attributeAccessorBase.Descriptor.Identifier ==
                         DaliStdInputPushButtonType.AttributeEnableButtonStuckFreeEvent
                             .Identifier)
                {
                    // Same rebuild for push buttons with eight bits: released 1, pressed 2, short
                    // press 4, double press 8, long-press start 16, long-press repeat 32,
                    // long-press stop 64, stuck-free 128. For example, pressed plus long-press
                    // start gives 18.
                    var product = (UInt32)((((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType
                                                       .AttributeEnableButtonReleasedEvent) ? 1 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType
                                                       .AttributeEnableButtonPressedEvent) ? 2 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableShortPressEvent) ? 4 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableDoublePressEvent) ? 8 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableLongPressStartEvent) ? 16 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableLongPressRepeatEvent) ? 32 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableLongPressStopEvent) ? 64 : 0) +
                                           (((IAttributedElement)device)
                                               .GetAttributeValue<Boolean>(
                                                   DaliStdInputPushButtonType.AttributeEnableButtonStuckFreeEvent) ? 128 : 0));

                    var newData = new DaliKeyValuePair(DaliDevicePropertyIds
                        .CreatePropIdInpInstanceId(instanceNo,
                            DaliDevicePropertyIds.PropIdInpInstanceEventFilter), product);

                    // Same replacement of an earlier filter entry as for occupancy sensors.
                    for (int pos = 0; pos < daliKeyValuePairs.Count; pos++)
                    {
                        var tmpData = daliKeyValuePairs[pos];

                        if (tmpData.Key == newData.Key)
                        {
                            daliKeyValuePairs.RemoveAt(pos);
                            break;
                        }
                    }

                    daliKeyValuePairs.Add(newData);
                }
            }
        }

        private static void __GetDeviceAddressInfo(ISystemDevice systemDevice, out DaliProtocolType pt,
            out Byte daliAddress, out DaliDeviceType daliDeviceType, out byte instNo,
            out Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> inputInstances)
        {
            // Init return value initial values.
            pt = default(DaliProtocolType);
            // Reads the address from the first attribute of the device's first bus interface and
            // maps the device's system type to the engine's device type. The standard input types
            // also record one input instance, keyed by instance number, holding the device id.
            // With no address value, the address and instance stay 255 and the protocol type stays
            // at its default; an unrecognised type gives the default device type and no instances.
            daliAddress = 255;
            instNo = 255;
            inputInstances = new Dictionary<byte, Tuple<DaliInputInstanceType, Guid>>();

            // Checks address of device.
            var addressValue = systemDevice.BusInterfaces?[0].Attributes?[0].GetValue();
            if (addressValue != null)
            {
                // A present value is cast straight to DaliDeviceAddress, so that attribute must
                // hold that type.
                var daliDeviceAddress = (DaliDeviceAddress)addressValue;
                pt = daliDeviceAddress.ProtocolType;
                daliAddress = daliDeviceAddress.ShortAddress;
                instNo = daliDeviceAddress.InstanceNo;
            }

            // Checks DALI device type
            if (systemDevice.Type == DaliBallastType.DaliBallast)
            {
                daliDeviceType = DaliDeviceType.BallastPowerSupply;
                return;
            }

            if (systemDevice.Type == DaliOsmInputTypes.DaliLightSensor)
            {
                daliDeviceType = DaliDeviceType.LightSensor;
                return;
            }

            if (systemDevice.Type == DaliOsmInputTypes.DaliButton)
            {
                daliDeviceType = DaliDeviceType.PushButton;
                return;
            }

            if (systemDevice.Type == DaliOsmInputTypes.DaliPir)
            {
                daliDeviceType = DaliDeviceType.PirSensor;
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputDevice)
            {
                daliDeviceType = DaliDeviceType.StdInput;
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputGeneric)
            {
                daliDeviceType = DaliDeviceType.StdGeneric;
                // For example, a generic input at instance 2 gives one map entry: 2 -> (Generic,
                // device id). A device without an address records the entry under 255.
                inputInstances[instNo] = new Tuple<DaliInputInstanceType, Guid>(
                    DaliInputInstanceType.Generic, systemDevice.ID);
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputPushButton)
            {
                daliDeviceType = DaliDeviceType.StdPushButton;
                inputInstances[instNo] = new Tuple<DaliInputInstanceType, Guid>(
                    DaliInputInstanceType.PushButton, systemDevice.ID);
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputAbsolute)
            {
                daliDeviceType = DaliDeviceType.StdAbsolute;
                inputInstances[instNo] = new Tuple<DaliInputInstanceType, Guid>(
                    DaliInputInstanceType.AbsoluteInput, systemDevice.ID);
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputOccupancySensor)
            {
                daliDeviceType = DaliDeviceType.StdOccupanySensor;
                inputInstances[instNo] = new Tuple<DaliInputInstanceType, Guid>(
                    DaliInputInstanceType.OccupancySensor, systemDevice.ID);
                return;
            }

            if (systemDevice.Type == DaliStdInputTypes.DaliStdInputLightSensor)
            {
                daliDeviceType = DaliDeviceType.StdLightSensor;
                inputInstances[instNo] = new Tuple<DaliInputInstanceType, Guid>(
                    DaliInputInstanceType.LightSensor, systemDevice.ID);
                return;
            }

            daliDeviceType = default(DaliDeviceType);
        }

        private static List<DaliKeyValuePair> __GetDeviceConfig(DaliManager daliManager, ISystemDevice systemDevice,
            out DaliProtocolType rProtocolType, out Byte rDaliAddress, out byte rInstNo,
            out DaliDeviceType rDaliDeviceType, out Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> rInputInstances)
        {
            // The out values come straight from __GetDeviceAddressInfo. Every attribute's pairs
            // then go into one list, so later entries can replace earlier filter entries as
            // __AddAttributeKeyValues allows.
            __GetDeviceAddressInfo(systemDevice, out rProtocolType, out rDaliAddress, out rDaliDeviceType, out rInstNo,
                out rInputInstances);

            var attrValues = new List<DaliKeyValuePair>();

            // A standard input instance (instance other than 255) starts the list with the
            // instance-id property holding its system device id.
            if (rInstNo != 255 && DaliStdInputTypes.IsDaliStdInputDevice(systemDevice))
            {
                attrValues.Add(new DaliKeyValuePair(DaliDevicePropertyIds
                    .CreatePropIdInpInstanceId(rInstNo, DaliDevicePropertyIds.PropIdInpInstanceId),
                    systemDevice.ID));
            }

            foreach (var attributeAccessorBase in systemDevice.Attributes)
            {
                __AddAttributeKeyValues(daliManager, systemDevice, attributeAccessorBase, rInstNo, ref attrValues);
            }

            return attrValues;
        }

        private void __FireDeviceInfoEvent(DaliDeviceInfoStateEventArgs.DeviceStateConnectionType infoId,
           Guid sysDeviceId,
            Guid dmId, DaliProtocolType pt, byte daliAddress)
        {
            // All three overloads build the address with instance 255, so state events name the
            // device by protocol type and short address only. They differ only in the event-args
            // type they create.
            OnDeviceStateChanged(new DaliDeviceInfoStateEventArgs(infoId, sysDeviceId, new DaliDeviceAddress(dmId, pt,
                daliAddress, 255)));
        }

        private void __FireDeviceInfoEvent(DaliDeviceErrorStateEventArgs.DeviceStateErrorType infoId,
            Guid sysDeviceId,
            Guid dmId, DaliProtocolType pt, byte daliAddress)
        {
            OnDeviceStateChanged(new DaliDeviceErrorStateEventArgs(infoId, sysDeviceId, new DaliDeviceAddress(dmId, pt,
                daliAddress, 255)));
        }

        private void __FireDeviceInfoEvent(DaliDeviceWarningStateEventArgs.DeviceStateWarningType infoId,
            Guid sysDeviceId,
            Guid dmId, DaliProtocolType pt, byte daliAddress)
        {
            OnDeviceStateChanged(new DaliDeviceWarningStateEventArgs(infoId, sysDeviceId,
                new DaliDeviceAddress(dmId, pt, daliAddress, 255)));
        }

        /// <summary>
        /// Snapshot of a line state with an optional progress range. All four fields are readonly
        /// and set only in the constructors.
        /// </summary>
        public class DaliLineStateProgress
        {
            public readonly double Maximum;
            public readonly double Minimum;
            public readonly double Progress;

            public readonly LineState State;

            public DaliLineStateProgress(LineState state, double progress, double minimum, double maximum)
            {
                State = state;
                Progress = progress;
                Minimum = minimum;
                Maximum = maximum;
            }

            /// <summary>
            /// States without progress use zero for progress, minimum and maximum.
            /// </summary>
            public DaliLineStateProgress(LineState state) : this(state, 0.0, 0.0, 0.0)
            {
            }

            /// <summary>
            /// Copy constructor that gives a separate snapshot with the same four values.
            /// </summary>
            public DaliLineStateProgress(DaliLineStateProgress source) : this(source.State, source.Progress,
                source.Minimum, source.Maximum)
            {
            }

            /// <summary>
            /// Every value except None has a matching engine event in OnLineEngineChanged.
            /// </summary>
            public enum LineState
            {
                None,
                Ready,
                Connected,
                Disconnected,
                Scanning,
                ScanningBallasts,
                ScanningInputs,
                Addressing,
                AddressingBallasts,
                AddressingInputs,
                Initializing
            }
        }
    }
}
