/*
 * Connects the system and show model to the DALI line engines of an owned DaliManager instance.
 * One ExternalDaliLine is kept per DALI bus, keyed by the line ID, and each wraps an engine
 * created by that manager. DALI system devices and ballast channel groups are mirrored into the
 * manager as virtual devices and virtual groups, and model, layout, show-load and
 * interface-repository events keep that mirror current. A counter shared with every line, backed
 * by a two-minute timer, brackets mass initialization between BeginDaliModelInitialize and
 * EndDaliModelInitialize. The class also forwards device commands and scene previews, and exports
 * the live devices of all lines as XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Contracts.Dali;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Scripting;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.DataCollection;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.OldRenderEngine.Engine.Channels.Specification;
using log4net;
using DaliGeneric = Torverex.Dali.DaliGeneric;
using DaliInstantDeviceCommand = Torverex.Dali.DaliInstantDeviceCommand;
using DaliInstantGroupCommand = Torverex.Dali.DaliInstantGroupCommand;
using DaliLineEventArgs = Torverex.Devices.Interfaces.Dali.DaliLineEventArgs;
using DaliDeviceType = Torverex.Contracts.Internal.Devices.DaliDeviceType;
using DaliManager = Torverex.Dali.DaliManager;
using ExternalDaliLineEventArgs = A.ExternalDaliLineEventArgs;
using Debug = System.Diagnostics.Debug;
// Group members are the device functions of the channel group; no class of its own implements them.
using DeviceFunction = Torverex.Devices.Contracts.Internal.Configuration.IDeviceFunction;

namespace SympholightCore.DaliSL
{
    public partial class ExternalDaliManager : INotifyPropertyChanged, IExternalDaliManager
    {
        /// <summary>
        /// Backs the mass-initialization wait with 2 * 60 * 1000 = 120000 ms. When it elapses, the
        /// handler forces the wait to finish even if some lines never reported back. It is a
        /// System.Timers.Timer with no SynchronizingObject set, so Elapsed runs on a thread-pool
        /// thread.
        /// </summary>
        private readonly System.Timers.Timer _waitingForMassInitializingDeviceTimer;

        private readonly ISystemModel _systemModel;
        private readonly LayoutModel _layoutModel;
        private readonly IDaliInterfaceRepository _daliInterfaceRepository;
        private readonly IDevicesManager _deviceManager;
        /// <summary>
        /// Owned by this instance: it is created here and disposed at the end of Dispose. Every
        /// line engine, virtual device and virtual group lives inside it.
        /// </summary>
        private readonly DaliManager _externalDaliManager = new DaliManager();

        /// <summary>
        /// Guards _waitingForMassInitializingDeviceCounter, which line engines change through the
        /// callback handed to each ExternalDaliLine and which the timer thread also changes.
        /// </summary>
        private readonly object _waitingForMassInitializingDeviceCounterLockObject = new object();
        /// <summary>
        /// The mutable line table, keyed by line engine ID. Only CreateLineEngine adds entries, and
        /// only RemoveLineEngine and Clear remove them.
        /// </summary>
        private readonly Dictionary<Guid, ExternalDaliLine> _externalLinesInt = new Dictionary<Guid, ExternalDaliLine>();
        /// <summary>
        /// A read-only wrapper over _externalLinesInt. It shows additions and removals as they
        /// happen, without copying the table.
        /// </summary>
        private readonly ReadOnlyDictionary<Guid, ExternalDaliLine> _externalLines;

        private readonly ChannelGroupSpecsManager _channelGroupsManager;

        /// <summary>
        ///     This is the reference to the dali engine module.
        /// </summary>
        private readonly DaliEngineModule _daliEngine;

        private readonly IShowFileManager _showFileManager;

        private readonly IDataCollector _dataCollector;

        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Tracks the wait state. A value of 0 or more counts the devices still initializing. A
        /// value of -1 means the wait is over, and increments are then ignored until a reset sets
        /// the value back to 0.
        /// </summary>
        private int _waitingForMassInitializingDeviceCounter;
        /// <summary>
        /// Shared by every case of TestExecuteGroupCommand that alternates between two values. Each
        /// such call flips it, so it toggles across command types, not per type.
        /// </summary>
        private bool _doSwitchIdentifyInGroupOn;

        /// <summary>
        /// Subscribes to events of the system model, the layout model, the owned DaliManager, the
        /// interface repository, the show file manager and the channel-group manager. Dispose
        /// detaches every one of these handlers.
        /// </summary>
        public ExternalDaliManager(
            ISystemModel systemModel,
            LayoutModel layoutModel,
            IDaliInterfaceRepository daliInterfaceRepository,
            IDevicesManager devicesManager,
            ChannelGroupSpecsManager channelGroupsManager,
            DaliEngineModule daliEngine,
            IShowFileManager showFileManager,
            IDataCollector dataCollector,
            IDateTimeProvider dateTimeProvider)
        {
            // The wrapper is built over the same dictionary instance, so ExternalLines never has
            // to be refreshed.
            _externalLines = new ReadOnlyDictionary<Guid, ExternalDaliLine>(_externalLinesInt);
            _waitingForMassInitializingDeviceTimer = new System.Timers.Timer(2 * 60 * 1000);
            _waitingForMassInitializingDeviceTimer.Elapsed += _waitingForMassInitializingDeviceTimer_Elapsed;
            // The counter starts at 0, which means "waiting", not "finished".
            // CheckWaitingForMassInitializingDeviceCounterForZero would end the wait right away if
            // nothing incremented the counter first.
            _waitingForMassInitializingDeviceCounter = 0;

            _systemModel = systemModel;
            _layoutModel = layoutModel;
            _showFileManager = showFileManager;
            _dataCollector = dataCollector;
            _daliInterfaceRepository = daliInterfaceRepository;
            _deviceManager = devicesManager;
            _channelGroupsManager = channelGroupsManager;
            _daliEngine = daliEngine;
            _dateTimeProvider = dateTimeProvider;
            _doSwitchIdentifyInGroupOn = false;
            DoCreateDaliGroups = true;

            DoCreateDaliGroups = true;
            // Items are only added through AddDaliDevices, which uses _systemDevicesDict to keep
            // IDs unique.
            DaliDevices = new ObservableRangeCollection<ISystemDevice>();
            _systemModel.AttributeChanged += _systemModel_AttributeChanged;
            _layoutModel.LayoutGroupsListChanged += _layoutModel_LayoutGroupsListChanged;
            _externalDaliManager.ManagerStateChanged += _daliManager_ManagerStateChanged;
            _externalDaliManager.VirtualGroupIsInitialized += _daliManager_VirtualGroupIsInitialized;
            _externalDaliManager.VirtualGroupBallastsReady += _daliManager_VirtualGroupBallastsReady;

            _daliInterfaceRepository.InterfaceAdded += _daliLine_InterfaceAdded;
            _daliInterfaceRepository.InterfaceRemoved += _daliLine_InterfaceRemoved;

            _showFileManager.PrepareLoad += _showFileManager_PrepareLoad;
            _showFileManager.FinishLoad += _showFileManager_FinishLoad;

            _channelGroupsManager.GroupCreated += _groupChannelsManager_GroupCreated;
            _channelGroupsManager.GroupDeleted += _groupChannelsManager_GroupDeleted;
            _channelGroupsManager.GroupChannelsChanged += _groupChannelsManager_GroupChannelsChanged;
        }

        private static readonly ILog Logger = LogManager.GetLogger(@"DALIManagement", @"ExternalDaliManager");

        /// <summary>
        /// Detaches every handler first, then drops the layout-group subscriptions and empties all
        /// lines with Clear. The owned DaliManager is disposed last because Clear still calls into
        /// it.
        /// </summary>
        public void Dispose()
        {
            _waitingForMassInitializingDeviceTimer.Elapsed -= _waitingForMassInitializingDeviceTimer_Elapsed;

            _daliInterfaceRepository.InterfaceAdded -= _daliLine_InterfaceAdded;
            _daliInterfaceRepository.InterfaceRemoved -= _daliLine_InterfaceRemoved;

            _channelGroupsManager.GroupCreated -= _groupChannelsManager_GroupCreated;
            _channelGroupsManager.GroupDeleted -= _groupChannelsManager_GroupDeleted;
            _channelGroupsManager.GroupChannelsChanged -= _groupChannelsManager_GroupChannelsChanged;

            _externalDaliManager.VirtualGroupIsInitialized -= _daliManager_VirtualGroupIsInitialized;
            _externalDaliManager.VirtualGroupBallastsReady -= _daliManager_VirtualGroupBallastsReady;
            _externalDaliManager.ManagerStateChanged -= _daliManager_ManagerStateChanged;
            _systemModel.AttributeChanged -= _systemModel_AttributeChanged;
            _layoutModel.LayoutGroupsListChanged -= _layoutModel_LayoutGroupsListChanged;
            _showFileManager.PrepareLoad -= _showFileManager_PrepareLoad;
            _showFileManager.FinishLoad -= _showFileManager_FinishLoad;

            // Clear also unregisters layout groups, so this call only changes the order of
            // teardown.
            UnregisterLayoutGroupOfLayoutList();
            Clear();
            _externalDaliManager.Dispose();
        }

        /// <summary>
        /// An alias of DoCreateDaliGroups. The value it holds is passed as the update flag to every
        /// virtual device and group call of the manager. Setting it to false when it was true
        /// raises BeginDaliModelInitialize. Setting the same value again does nothing.
        /// </summary>
        public bool DoUpdateMemberInGroups
        {
            get => DoCreateDaliGroups;
            set
            {
                if (DoCreateDaliGroups == value)
                {
                    return;
                }
                DoCreateDaliGroups = value;
                // Give allways feedback about initializing process
                if (!DoCreateDaliGroups)
                {
                    OnManagerWaitForMassInitializingStarted();
                }
            }
        }

        /// <summary>
        /// When false, CreateBallastsMemberOfGroups does nothing, and Clear does not end the wait
        /// at once for a model without DALI devices.
        /// </summary>
        public bool DoCreateDaliGroups { get; set; }

        /// <summary>
        ///     Gets the daliDevices. However, that does not mean that each device is available as bus instance.
        /// </summary>
        /// <value>The DALI devices.</value>
        public ObservableRangeCollection<ISystemDevice> DaliDevices { get; }

        /// <summary>
        /// Raised with a group ID after ResynchronizeGroups or a change to a ballast channel group
        /// has pushed the new member set to the manager.
        /// </summary>
        public event EventHandler<GroupMemberEventArgs> DaliGroupMemberChanged;

        /// <summary>
        ///     Occurs when [hide group progress].
        /// </summary>
        /// <remarks>Is there any attempt to reset/recreate any groups, like after scan, read address or stop addressing.</remarks>
        public event EventHandler BeginDaliModelInitialize;

        /// <summary>
        /// Raised when the mass-initialization counter leaves the waiting state: a decrement to
        /// zero, an explicit check at zero, or the timer. It can therefore be raised on the timer's
        /// thread-pool thread.
        /// </summary>
        public event EventHandler EndDaliModelInitialize;

        /// <summary>
        /// Forwards DeviceStateChanged of every ExternalDaliLine created by CreateLineEngine.
        /// </summary>
        public event EventHandler<DaliDeviceStateEventArgs> DeviceStateChanged;

        /// <summary>
        /// Raised after a line has been added to the table, and after a line that had an engine has
        /// been removed and disposed.
        /// </summary>
        internal event EventHandler<ExternalDaliLineEventArgs> ExternalLineAdded;
        internal event EventHandler<ExternalDaliLineEventArgs> ExternalLineRemoved;

        /// <summary>
        /// Carries Ready or Initializing. Progress, Minimum and Maximum are always zero here
        /// because only the single-argument constructor is used.
        /// </summary>
        public event EventHandler<DaliManagerStateProgress> DaliManagerStateChanged;

        /// <summary>
        /// Forwarded with the DaliManager as sender, not this instance.
        /// </summary>
        internal event EventHandler<Guid> DaliVirtualGroupItemsChanged;

        /// <summary>
        /// All ballasts of a group (the argument) have their levels read from the device.
        /// </summary>
        public event EventHandler<Guid> AllBallastsReady;

        /// <summary>
        /// Asks the manager whether every real ballast of the group already has its levels read.
        /// The result matches VirtualGroupContainsRealBallastLevels.
        /// </summary>
        public bool AreAllBallastsReady(Guid groupId)
        {
            return _externalDaliManager.CheckGroupRealBallastValuesAreInitialized(groupId);
        }

        /// <summary>
        ///     Occurs when [external line name changed].
        /// </summary>
        public event EventHandler<DaliLineEventArgs> DaliLineNameChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets a reference to the dictionary of DALI lines.
        /// </summary>
        internal ReadOnlyDictionary<Guid, ExternalDaliLine> ExternalLines => _externalLines;

        /// <summary>
        ///     Exports the devices from symphonyweb to the sympholight simulator.
        /// </summary>
        public void ExportDevicesSimulatorXmlFile(string fileName)
        {
            // The second argument false makes the StreamWriter overwrite an existing file instead
            // of appending to it.
            using (StreamWriter sw = new StreamWriter(fileName, false))
            {
                // ID and ShowID get fresh random GUIDs on each export. TimeStamp is local time
                // with its UTC offset, for example "+02:00" from the zzz format. The Line elements
                // from ExportXML sit between the Lines tags.
                string sXml =
                    "<Document xmlns=\"urn:ethernetconsole-show:export\" ID=\"" + Guid.NewGuid() + "\"\n" +
                    "          ShowID=\"" + Guid.NewGuid() + "\"\n" +
                    "          TimeStamp=\"" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss zzz") + "\">\n" +
                    "          <Lines>\n" +
                    ExportXML() +
                    "          </Lines>\n" +
                    "  </Document>";

                sw.WriteLine(sXml);
            }
        }

        /// <summary>
        ///     An input device (e.g. Overhead Switch) can have a name with invalid characters.
        /// </summary>
        /// <param name="value">The input device name.</param>
        /// <returns>The cleared string which is valid for a xml value .</returns>
        public static string RemoveInvalidXmlChars(string value)
        {
            // Null and empty input both return an empty string. For example, "A&B<C" becomes
            // "A&amp;B&lt;C".
            if (!string.IsNullOrEmpty(value))
            {
                // "&" must be replaced first. Otherwise the "&" of the entities added later would
                // be escaped a second time; for example "<" would become "&amp;lt;".
                return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
            }

            return "";
        }

        /// <summary>
        /// Guid.Empty acts as a broadcast: the command goes to every line, and null entries are
        /// skipped. Any other ID sends it only to that line, and an unknown ID is ignored.
        /// </summary>
        public void ExecuteDeviceInstantCommand(Guid lineId, DaliInstantDeviceCommand command)
        {
            if (lineId == Guid.Empty)
            {
                foreach (KeyValuePair<Guid, ExternalDaliLine> line in ExternalLines)
                {
                    line.Value?.ExecuteDeviceInstantCommand(command);
                }
            }
            else
            {
                if (ExternalLines.TryGetValue(lineId, out ExternalDaliLine daliLine))
                {
                    daliLine.ExecuteDeviceInstantCommand(command);
                }
            }
        }

        /// <summary>
        /// Adds one pending device and starts the timeout timer. Once the counter is -1, the wait
        /// is over and further increments are dropped until
        /// ResetWaitingForMassInitializingDeviceCounter sets it back to 0.
        /// </summary>
        public void IncWaitingForMassInitializingDeviceCounter()
        {
            lock (_waitingForMassInitializingDeviceCounterLockObject)
            {
                if (_waitingForMassInitializingDeviceCounter >= 0)
                {
                    ++_waitingForMassInitializingDeviceCounter;
                    _waitingForMassInitializingDeviceTimer.Start();
                }
            }
        }

        /// <summary>
        /// Every ExternalDaliLine gets this method as a callback in CreateLineEngine. A trace:
        /// after a reset the counter is 0; two increments make it 2; one decrement makes it 1; the
        /// next makes it 0, which at once becomes -1, stops the timer and finishes the wait.
        /// </summary>
        public void DecWaitingForMassInitializingDeviceCounter()
        {
            bool bExecuteSynchronized = false;
            lock (_waitingForMassInitializingDeviceCounterLockObject)
            {
                // A call while the counter is already 0 skips this step and falls through to
                // finishing. A call at -1 changes nothing.
                if (_waitingForMassInitializingDeviceCounter > 0)
                {
                    --_waitingForMassInitializingDeviceCounter;
                    _waitingForMassInitializingDeviceTimer.Start();
                }
                if (_waitingForMassInitializingDeviceCounter == 0)
                {
                    // Setting -1 marks the wait as finished, so that later decrements or checks
                    // cannot raise the finished event a second time.
                    _waitingForMassInitializingDeviceCounter = -1;

                    _waitingForMassInitializingDeviceTimer.Stop();

                    bExecuteSynchronized = true;
                }
            }
            // The event is raised outside the lock so that handlers cannot run while the counter
            // lock is held.
            if (bExecuteSynchronized)
            {
                OnManagerWaitForMassInitializingFinished();
            }
        }

        /// <summary>
        ///     Initializes the waiting for mass initializing device counter.
        /// </summary>
        /// <remarks>
        ///     The counter will be reseted when the <c>_waitingForMassInitializingDeviceCounter</c>
        ///     don't reach the value 0 during the <c>_waitingForMassInitializingDeviceTimer</c> time of 2 minutes.
        /// </remarks>
        public void ResetWaitingForMassInitializingDeviceCounter()
        {
            lock (_waitingForMassInitializingDeviceCounterLockObject)
            {
                _waitingForMassInitializingDeviceCounter = 0;
                _waitingForMassInitializingDeviceTimer.Start();
            }
        }

        /// <summary>
        ///     Checks the waiting for mass initializing device counter for zero.
        /// </summary>
        /// <remarks>
        ///     Occurs after no instant command communication message sent by dali engine
        ///     from more than the <c>_waitingForMassInitializingDeviceTimer</c> time of 2 minutes,
        ///     means that no message received from at least one of the dali lines during the time).
        /// </remarks>
        public void CheckWaitingForMassInitializingDeviceCounterForZero()
        {
            // Unlike DecWaitingForMassInitializingDeviceCounter, this only finishes the wait when
            // no device is pending. With a counter of 3 it does nothing, and with -1 it does
            // nothing.
            bool bExecuteSynchronized = false;
            lock (_waitingForMassInitializingDeviceCounterLockObject)
            {
                if (_waitingForMassInitializingDeviceCounter == 0)
                {
                    _waitingForMassInitializingDeviceCounter = -1;
                    _waitingForMassInitializingDeviceTimer.Stop();
                    bExecuteSynchronized = true;
                }
            }
            if (bExecuteSynchronized)
            {
                OnManagerWaitForMassInitializingFinished();
            }
        }

        /// <summary>
        ///     Clears the _externalDaliManager.
        /// </summary>
        /// <remarks>
        ///     Occurs after showfile load or on close event.
        /// </remarks>
        public void Clear()
        {
            // remove external dali lines
            List<Guid> externalDaliLineIds = new List<Guid>(_externalLinesInt.Keys);

            // The keys are copied to a list first because RemoveLineEngine removes entries from
            // _externalLinesInt during the loop.
            foreach (Guid lineId in externalDaliLineIds)
            {
                RemoveLineEngine(lineId);
            }
            _externalLinesInt.Clear();

            // remove the Dali line engine bus instances
            _externalDaliManager.Clear();

            // The ID set must be cleared together with the collection, otherwise AddDaliDevices
            // would skip devices whose IDs are still recorded.
            DaliDevices.Clear();
            _systemDevicesDict.Clear();

            // Puts the counter back into the waiting state and restarts the timer, so the next
            // mass initialization is bracketed afresh.
            ResetWaitingForMassInitializingDeviceCounter();

            // Counts the non-null system devices whose type is a DALI device type. Only whether
            // the count is zero matters.
            int cntDali = 0;
            for (int i = 0; i < _systemModel.Devices.Count; i++)
            {
                ISystemDevice sysDevice = _systemModel.Devices[i];
                if (sysDevice == null)
                {
                    continue;
                }

                if (DaliTypes.IsDaliDeviceType(sysDevice.Type))
                {
                    cntDali++;
                }
            }

            // With no DALI device in the model, no line will ever decrement the counter, so the
            // wait is finished here instead of after the two-minute timeout.
            if (DoCreateDaliGroups && cntDali == 0)
            {
                // initial state
                CheckWaitingForMassInitializingDeviceCounterForZero();
            }

            UnregisterLayoutGroupOfLayoutList();
            // Clear reports Ready in every case, including when the wait above is still open.
            OnDaliManagerStateChanged(DaliManagerStateProgress.ManagerState.Ready);
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public ExternalDaliLine GetDaliLine(Guid id)
        {
            _externalLinesInt.TryGetValue(id, out ExternalDaliLine line);
            return line;
        }

        /// <summary>
        /// Matches the display name with ordinary string equality, which is case-sensitive. It
        /// returns the first match in the order of the table's values, or null.
        /// </summary>
        public ExternalDaliLine GetDaliLine(string identifier)
        {
            ExternalDaliLine[] daliLines = ExternalLines.Values.ToArray();
            foreach (ExternalDaliLine daliLine in daliLines)
            {
                if (daliLine != null && daliLine.DisplayName == identifier)
                {
                    return daliLine;
                }
            }
            return null;
        }

        public void StartScanAtDaliLine(Guid id)
        {
            if (_externalLinesInt.TryGetValue(id, out ExternalDaliLine line))
            {
                line.StartScan();
            }
        }

        public void StartScanAndDeleteMultipleAddressedAtDaliLine(Guid id)
        {
            if (_externalLinesInt.TryGetValue(id, out ExternalDaliLine line))
            {
                line.StartScanAndDeleteMultipleAddressed();
            }
        }

        /// <summary>
        /// Devices of the line are unmatched before addressing starts, so their address attributes
        /// are emptied and their bus connections cleared first.
        /// </summary>
        public void StartAddressAllAtDaliLine(Guid lineId)
        {
            if (_externalLinesInt.TryGetValue(lineId, out ExternalDaliLine line))
            {
                // delete devices in ui, because we get here also for modify, remove device command
                UnMatchDevicesOfLine(lineId);

                line.StartAddressAll();
            }
        }

        public void StartAddressUnaddressedAtDaliLine(Guid id)
        {
            if (_externalLinesInt.TryGetValue(id, out ExternalDaliLine line))
            {
                line.StartAddressUnaddressed();
            }
        }

        public void StopScanOrAddressingAtDaliLine(Guid id)
        {
            if (_externalLinesInt.TryGetValue(id, out ExternalDaliLine line))
            {
                line.StopScanOrAddressing();
            }
        }

        /// <summary>
        /// The device address is read from the device's sole line-input bus interface. A device
        /// without the color-type attribute is treated as color 0 before conversion.
        /// </summary>
        public void AddDaliDevices(ISystemDevice[] devices)
        {
            foreach (ISystemDevice device in devices)
            {
                DaliDeviceAddress da = ((IAttributedElement)device.FindSoleInterface(DaliLineInputBusInterface.Type)).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                DaliBallastColor color = ((IAttributedElement)device).FindAttribute(DaliBallastType.AttributeColorType.Identifier) != null
                    ? ((IAttributedElement)device).GetAttributeValue(DaliBallastType.AttributeColorType)
                    : 0;
                DaliBallastColorType ballastColorType = DaliBallastColorConvert.ConvertToDaliBallastColorType(color);

                // All devices of the batch are registered as virtual devices before DaliDevices
                // changes, so collection subscribers only see devices the manager already knows.
                _externalDaliManager.AddVirtualDevice(((IAttributedElement)device).ID, da.LineEngineId, ballastColorType, da.ProtocolType, da.ShortAddress, device.Name, DoUpdateMemberInGroups);
            }

            // A device whose ID is already recorded is not added to DaliDevices a second time,
            // although it has still been passed to AddVirtualDevice above.
            foreach (ISystemDevice systemDevice in devices)
            {
                if (!_systemDevicesDict.Contains(((IAttributedElement)systemDevice).ID))
                {
                    DaliDevices.Add(systemDevice);
                    _systemDevicesDict.Add(((IAttributedElement)systemDevice).ID);
                }
            }
        }

        /// <summary>
        /// Removes the devices from the collection, from the ID set and from the manager's virtual
        /// devices. The DoUpdateMemberInGroups value is passed on for each removal.
        /// </summary>
        public void RemoveDaliDevices(ISystemDevice[] devices)
        {
            DaliDevices.RemoveRange(devices);

            foreach (ISystemDevice systemDevice in devices)
            {
                _systemDevicesDict.Remove(((IAttributedElement)systemDevice).ID);
                _externalDaliManager.RemoveVirtualDevice(((IAttributedElement)systemDevice).ID, DoUpdateMemberInGroups);
            }
        }

        public bool IsLineOnline(Guid id)
        {
            if (_externalLinesInt.TryGetValue(id, out ExternalDaliLine line))
            {
                // True only when the line exists, has an interface with a live interface, and that
                // live interface reports online.
                return line.Interface?.LiveInterface != null && line.Interface.LiveInterface.IsOnline;
            }
            return false;
        }

        public bool MatchDevice(ISystemDevice systemDevice, ILiveDaliDevice liveDaliDevice)
        {
            return MatchDevice(_deviceManager, systemDevice, liveDaliDevice);
        }

        /// <summary>
        /// Returns false when deviceManager is null. Otherwise it resolves the available managed
        /// endpoint device of the live device and asks the device manager to match it with the
        /// system device.
        /// </summary>
        public static bool MatchDevice(IDevicesManager deviceManager, ISystemDevice systemDevice, ILiveDaliDevice liveDaliDevice)
        {
            if (deviceManager == null)
            {
                return false;
            }

            IManagedDevice managedDevice = deviceManager.GetManagedAvailableEndpointDevice(liveDaliDevice);

            // matches system device with managed input device of controller
            return deviceManager.MatchLiveDeviceToSystemDevice(managedDevice, systemDevice);
        }

        public IManagedDevice GetAvailableManagedDevice(ILiveDaliDevice liveDevice)
        {
            return _deviceManager.GetManagedAvailableEndpointDevice(liveDevice);
        }

        public IManagedDevice GetManagedDevice(ILiveDaliDevice liveDevice)
        {
            return _deviceManager.GetManagedEndpointDevice(liveDevice);
        }

        public IManagedDevice GetManagedDevice(ISystemDevice systemDevice)
        {
            return _deviceManager.GetManagedDevice(systemDevice);
        }

        /// <summary>
        /// Returns true only when the device has a sole line-input bus interface, the device
        /// manager supplies an empty address and an address attribute exists. A null device gives a
        /// null interface and so returns false.
        /// </summary>
        public bool UnMatchDevice(ISystemDevice device)
        {
            IBusInterface nodeLink = device?.FindSoleInterface(DaliLineInputBusInterface.Type);

            if (nodeLink != null && _deviceManager.GetEmptyAddress(device, out object va))
            {
                IAttributeAccessorBase address = _deviceManager.GetAddressAttributeForSystemDevice(device);

                if (address != null)
                {
                    // The empty address is written before the bus connection is cleared, so the
                    // device ends up both unaddressed and detached.
                    address.SetValue(va);
                    nodeLink.BusConnection = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Create device groups at show file loading or after controller modification.
        /// </summary>
        public void CreateBallastsMemberOfGroups()
        {
            // Group membership is only built while DoCreateDaliGroups is true. ResynchronizeGroups
            // calls the manager directly and does not check this flag.
            if (DoCreateDaliGroups)
            {
                // Create groups of devices
                _externalDaliManager.CreateBallastsMemberOfGroups();
            }
        }

        /// <summary>
        ///     Gets the line connected items.
        /// </summary>
        /// <returns></returns>
        public List<ILiveDaliDevice[]> GetLineConnectedItems()
        {
            List<ILiveDaliDevice[]> list = new List<ILiveDaliDevice[]>();
            foreach (KeyValuePair<Guid, ExternalDaliLine> keyValuePair in ExternalLines)
            {
                ILiveDaliDevice[] arr = keyValuePair.Value.GetLiveDevices();

                // Lines without live devices are left out, so the list positions do not match the
                // order of all lines.
                if (arr.Length != 0)
                {
                    list.Add(arr);
                }
            }

            return list;
        }

        public ExternalDaliLine[] GetDaliLines()
        {
            return _externalLinesInt.Values.ToArray();
        }

        public int GetDaliLinesCount()
        {
            return _externalLinesInt.Count;
        }

        public List<ChannelGroupSpec> GetBallastsGroups()
        {
            List<ChannelGroupSpec> groups = new List<ChannelGroupSpec>();

            ReadOnlyCollection<ChannelGroupSpec> roGroups = _channelGroupsManager.Groups;
            foreach (ChannelGroupSpec group in roGroups)
            {
                // Only channel groups of the DALI ballast function class become virtual groups.
                // The same test is used by the group event handlers and by
                // _layoutGroup_NameChanged.
                if (group.FunctionClass == DaliBallastFuncSpec.Class)
                {
                    groups.Add(group);
                }
            }
            return groups;
        }

        public HashSet<Guid> GetDeviceIdsFromGroup(Guid groupId)
        {
            return _externalDaliManager.GetVirtualDeviceIdsFromVirtualGroup(groupId);
        }

        /// <summary>
        /// Test helper. Most cases alternate between two values on each call using
        /// _doSwitchIdentifyInGroupOn. For example, SetFadeTime sends 240 when the flag is false
        /// and then flips it, and the next call sends 40. IdentifyDevice and SetDeviceColor send
        /// value 0 aimed at the manager's test ballast. Other command types send value 0 with an
        /// empty device ID.
        /// </summary>
        public void TestExecuteGroupCommand(Guid groupID, DaliInstantGroupCommand.GroupCommandType cmdType)
        {
            Guid deviceId = new Guid();

            uint value = 0;
            switch (cmdType)
            {
                case DaliInstantGroupCommand.GroupCommandType.SetFadeTime:
                    value = (byte)(_doSwitchIdentifyInGroupOn ? 40 : 240);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                case DaliInstantGroupCommand.GroupCommandType.SetFadeRate:
                    value = (byte)(_doSwitchIdentifyInGroupOn ? 0 : 6);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                case DaliInstantGroupCommand.GroupCommandType.SetExtendedFadeTime:
                    value = (byte)(_doSwitchIdentifyInGroupOn ? 0 : 15);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                case DaliInstantGroupCommand.GroupCommandType.GoToScene:
                    value = (byte)(_doSwitchIdentifyInGroupOn ? 0 : 1);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                case DaliInstantGroupCommand.GroupCommandType.IdentifyDevice:
                    deviceId = _externalDaliManager.GetTestBallastGuid();
                    break;
                case DaliInstantGroupCommand.GroupCommandType.SetDeviceColor:
                    deviceId = _externalDaliManager.GetTestBallastGuid();
                    break;
                case DaliInstantGroupCommand.GroupCommandType.SetFailureStatus:
                    value = (uint)(_doSwitchIdentifyInGroupOn ? 40 : 30000);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                case DaliInstantGroupCommand.GroupCommandType.SetMixedColorTemperature:
                    value = (uint)(_doSwitchIdentifyInGroupOn ? 130560 : 8453632);
                    _doSwitchIdentifyInGroupOn = !_doSwitchIdentifyInGroupOn;
                    break;
                default:
                    break;
            }
            // The device ID stays an all-zero Guid except for the two device-targeted cases above.
            DaliInstantGroupCommand groupCommand = new DaliInstantGroupCommand(groupID, cmdType, value, deviceId, true);

            _externalDaliManager.ExecuteInstantGroupCommand(groupCommand);
        }

        /// <summary>
        /// A null command is ignored.
        /// </summary>
        public void ExecuteGroupCommand(DaliInstantGroupCommand groupCommand)
        {
            if (groupCommand == null)
            {
                return;
            }

            _externalDaliManager.ExecuteInstantGroupCommand(groupCommand);
        }

        /// <summary>
        /// Sends IdentifyGroup with value 1 to switch identification on and 0 to switch it off.
        /// </summary>
        public void IdentifyGroupDevices(Guid groupId, bool doIdentify)
        {
            _externalDaliManager.ExecuteInstantGroupCommand(new DaliInstantGroupCommand(
                                                groupId,
                                                DaliInstantGroupCommand.GroupCommandType.IdentifyGroup,
                                                doIdentify ? (byte)1 : (byte)0, new Guid(), true));
        }

        /// <summary>
        /// Unknown IDs and null entries are ignored. The name event is raised only after the line
        /// has taken the new name.
        /// </summary>
        public void UpdateLineDisplayName(Guid lineId, string name)
        {
            if (!_externalLinesInt.ContainsKey(lineId))
            {
                return;
            }

            ExternalDaliLine line = _externalLinesInt[lineId];
            if (line != null)
            {
                line.UpdateDisplayName(name);
                DaliLineNameChanged?.Invoke(this, new DaliLineEventArgs(lineId, name));
            }
        }

        public bool IsDaliDeviceType(ISystemDeviceType deviceType)
        {
            return DaliBallastType.IsDaliBallastDeviceType(deviceType);
        }

        /// <summary>
        /// This and the following register/unregister methods pass the per-group callbacks straight
        /// to the manager and add no logic of their own.
        /// </summary>
        public void RegisterVirtualGroupTargetLightLevelChangedAction(
            Guid groupId,
            Action<Guid, double> actionOnTargetLightLevelChanged)
        {
            _externalDaliManager.RegisterVirtualGroupTargetLightLevelChangedAction(
                groupId,
                actionOnTargetLightLevelChanged);
        }

        public void UnregisterVirtualGroupTargetLightLevelChangedAction(Guid groupId)
        {
            _externalDaliManager.UnregisterVirtualGroupTargetLightLevelChangedAction(groupId);
        }

        public void RegisterVirtualGroupTargetHueLevelChangedAction(
            Guid groupId,
            Action<Guid, double> actionOnTargetHueLevelChanged)
        {
            _externalDaliManager.RegisterVirtualGroupTargetHueLevelChangedAction(
                groupId,
                actionOnTargetHueLevelChanged);
        }

        public void UnregisterVirtualGroupTargetHueLevelChangedAction(Guid groupId)
        {
            _externalDaliManager.UnregisterVirtualGroupTargetHueLevelChangedAction(groupId);
        }

        public void RegisterVirtualGroupTargetSaturationLevelChangedAction(
            Guid groupId,
            Action<Guid, double> actionOnTargetSaturationLevelChanged)
        {
            _externalDaliManager.RegisterVirtualGroupTargetSaturationLevelChangedAction(
                groupId,
                actionOnTargetSaturationLevelChanged);
        }

        public void UnregisterVirtualGroupTargetSaturationLevelChangedAction(Guid groupId)
        {
            _externalDaliManager.UnregisterVirtualGroupTargetSaturationLevelChangedAction(groupId);
        }

        public void RegisterVirtualGroupTargetColorTemperatureChangedAction(
            Guid groupId,
            Action<Guid, ushort> actionOnTargetColorTemperatureChanged)
        {
            _externalDaliManager.RegisterVirtualGroupTargetColorTemperatureChangedAction(
                groupId,
                actionOnTargetColorTemperatureChanged);
        }

        public void UnregisterVirtualGroupTargetColorTemperatureChangedAction(Guid groupId)
        {
            _externalDaliManager.UnregisterVirtualGroupTargetColorTemperatureChangedAction(groupId);
        }

        public void ConnectInterface(IBusInterface busInterface)
        {
            // A bus interface with no connection or no bus cannot be mapped to a line, so it is
            // ignored.
            if (busInterface?.BusConnection?.Bus == null)
            {
                return;
            }

            // The line is looked up by the ID of the bus this interface is connected to.
            ExternalDaliLine line = GetDaliLine(busInterface.BusConnection.Bus.ID);

            // check OSM controller is part of bus engine
            if (line != null)
            {
                // Looks for the repository interface whose device ID equals the device ID of this
                // bus interface.
                foreach (IDaliInterface daliInterface in _daliInterfaceRepository.Interfaces)
                {
                    // need to search for the correct device. Because of this all devices need to send a valid dali address to dali manager
                    if (daliInterface.Device.ID.CompareTo(busInterface.Device.ID) == 0)
                    {
                        // Starts at -1 so that the first interface of the matching type gets node
                        // index 0. For example, if the connected interface is the third one of
                        // that type on the device, the node index is 2.
                        int nodeCount = -1;
                        foreach (IBusInterface busIfc in daliInterface.Device.BusInterfaces)
                        {
                            if (busIfc.Type == busInterface.Type)
                            {
                                nodeCount++;

                                // remember node connected status is: daliinterface <-> businterface <-> daliline
                                if (busIfc.BusConnection == busInterface.BusConnection)
                                {
                                    // The node index is cast to byte, so it is meant to stay below
                                    // 256.
                                    line.Connect((byte)nodeCount, daliInterface, busInterface);
                                    return;
                                }
                            }
                        }

                        // The search stops after the first device with that ID, even when none of
                        // its interfaces matched the connection.
                        return;
                    }
                }
            }
        }

        public void ConnectDaliInterface(IDaliInterface daliInterface)
        {
            // Only devices of type SymplDali are connected. Each of their master-role interfaces
            // is passed to ConnectInterface, which ignores unconnected ones.
            if (daliInterface.Device.Type == SymplNodeTypes.SymplDali)
            {
                ReadOnlyCollection<IBusInterface> busIfces = daliInterface.Device.GetInterfaces(DaliLineBus.MasterRole.InterfaceType);
                foreach (IBusInterface bus in busIfces)
                {
                    ConnectInterface(bus);
                }
            }
        }

        /// <summary>
        /// Disconnects the first repository interface whose device ID equals that of the bus
        /// interface from the given line. Nothing happens if the line is unknown.
        /// </summary>
        public void DisconnectInterface(IBusInterface busInterface, Guid lineId)
        {
            ExternalDaliLine line = GetDaliLine(lineId);

            // check OSM controller is part of bus engine
            if (line != null)
            {
                foreach (IDaliInterface daliInterface in _daliInterfaceRepository.Interfaces)
                {
                    if (daliInterface.Device.ID.CompareTo(busInterface.Device.ID) == 0)
                    {
                        line.Disconnect(daliInterface);
                        break;
                    }
                }
            }
        }

        public void DisconnectDaliInterface(IDaliInterface daliInterface)
        {
            if (daliInterface?.Device == null)
            {
                return;
            }

            ReadOnlyCollection<IBusInterface> busIfces = daliInterface.Device.GetInterfaces(DaliLineBus.MasterRole.InterfaceType);
            foreach (IBusInterface bus in busIfces)
            {
                // Only connected interfaces are handled, and the ID of the connected bus is used
                // as the line ID.
                if (bus.BusConnection != null)
                {
                    DisconnectInterface(bus, bus.BusConnection.Bus.ID);
                }
            }
        }

        /// <summary>
        /// Switches the engine to externally set ARGB values and pushes one computed color per
        /// scene member. The values stay in place until StopOfflinePreview switches the source
        /// back.
        /// </summary>
        public void StartPreviewOfflineScene(IReadOnlyCollection<IDeviceFunction> devices, int sceneNo)
        {
            _daliEngine.ArgbSource = DaliEngineModule.ArgbValueSource.SetByExternalSource;

            foreach (IDeviceFunction sceneMember in devices)
            {
                ISystemDevice member = sceneMember.BusInterface.Device;
                DaliDeviceSceneDefinition sceneDef = ((IAttributedElement)member).GetAttributeValue(DaliBallastType.AttributeSceneDefinition);
                DaliBallastColorType sceneType = DaliBallastColorConvert.ConvertToDaliBallastColorType(((IAttributedElement)member).GetAttributeValue(DaliBallastType.AttributeColorType));
                DaliSceneValue sceneValue = new DaliSceneValue(sceneDef, sceneNo);
                // Members whose scene value is negative for this scene number are skipped and keep
                // the value they already had.
                if (sceneValue.Value >= 0)
                {
                    uint rgbw;
                    switch (sceneType)
                    {
                        case DaliBallastColorType.SimulatorHsi:
                        case DaliBallastColorType.SimulatorHsv:
                            // HSI and HSV simulator types are both converted through the
                            // HSL-to-RGB helper with the scene's hue, saturation and value.
                            rgbw = DaliGeneric.HslPercentToRgb(sceneValue.Hue, sceneValue.Saturation, sceneValue.Value);
                            break;
                        // Dual white uses the scene's own color temperature. The level is first
                        // mapped to a byte with the logarithmic dimming curve.
                        case DaliBallastColorType.SimulatorDualWhite:
                            {
                                byte value = DaliGeneric.ConvertArcPercentToByte(
                                    DaliBallastDimmingCurveType.Logarithmic,
                                    sceneValue.Value,
                                    true);
                                rgbw = DaliGeneric.BlackBodyColorTemperatureKelvinToArgb(sceneValue.Temperature, value);
                            }
                            break;
                        // Tunable and warm white ignore the scene temperature and use fixed 10000
                        // K and 3000 K respectively, with the same logarithmic level byte.
                        case DaliBallastColorType.SimulatorTunableWhite:
                            {
                                byte value = DaliGeneric.ConvertArcPercentToByte(
                                    DaliBallastDimmingCurveType.Logarithmic,
                                    sceneValue.Value,
                                    true);

                                rgbw = DaliGeneric.BlackBodyColorTemperatureKelvinToArgb(
                                    10000,
                                    value);
                            }
                            break;
                        case DaliBallastColorType.SimulatorWarmWhite:
                            {
                                byte value = DaliGeneric.ConvertArcPercentToByte(
                                    DaliBallastDimmingCurveType.Logarithmic,
                                    sceneValue.Value,
                                    true);
                                rgbw = DaliGeneric.BlackBodyColorTemperatureKelvinToArgb(
                                    3000,
                                    value);
                            }
                            break;
                        // Every other color type is previewed as a plain level converted to an
                        // RGBW value.
                        default:
                            {
                                byte r = DaliGeneric.ConvertArcPercentToByte(
                                    DaliBallastDimmingCurveType.Logarithmic,
                                    sceneValue.Value,
                                    true);
                                rgbw = DaliGeneric.RgbwToUInt(r, true);
                            }
                            break;
                    }
                    _daliEngine.UpdateSymphonyValues(((IAttributedElement)member).ID, rgbw);
                }
            }
        }

        /// <summary>
        /// Hands ARGB control back to the line engine and then shows the live values again.
        /// </summary>
        public void StopOfflinePreview()
        {
            _daliEngine.ArgbSource = DaliEngineModule.ArgbValueSource.SetByLineEngine;
            //Restore values
            _daliEngine.PreviewLiveValues();
        }

        /// <summary>
        ///     Plays the scene of a selected group.
        /// </summary>
        /// <param name="editedSceneGroup">The edited scene group.</param>
        /// <param name="sceneNo">The scene no.</param>
        public void PlayScene(LayoutGroup editedSceneGroup, uint sceneNo)
        {
            DaliInstantGroupCommand groupCommand = new DaliInstantGroupCommand(
                editedSceneGroup.ID,
                DaliInstantGroupCommand.GroupCommandType.GoToScene,
                sceneNo,
                new Guid(),
                true);

            ExecuteGroupCommand(groupCommand);
        }

        /// <summary>
        /// Adds each ballast group to the manager and replaces its member set with the device IDs
        /// behind the group's functions. Several functions of one device collapse into one ID in
        /// the HashSet. After all groups are done, memberships are built once, whatever
        /// DoCreateDaliGroups is.
        /// </summary>
        public void ResynchronizeGroups()
        {
            // update changed group names
            List<ChannelGroupSpec> ballastsGroups = GetBallastsGroups();
            foreach (ChannelGroupSpec channelGroup in ballastsGroups)
            {
                _externalDaliManager.AddVirtualGroup(channelGroup.Id, channelGroup.Name, DoUpdateMemberInGroups);

                HashSet<Guid> groupMembers = new HashSet<Guid>();
                foreach (IDeviceFunction deviceMember in channelGroup.Items)
                {
                    DeviceFunction member = (DeviceFunction)deviceMember;
                    groupMembers.Add(member.BusInterface.Device.ID);
                }

                // Member updates here always pass false, unlike the channel-group handler, which
                // passes DoUpdateMemberInGroups.
                _externalDaliManager.UpdateVirtualGroupMembers(channelGroup.Id, groupMembers, false);

                DaliGroupMemberChanged?.Invoke(this, new GroupMemberEventArgs(channelGroup.Id));
            }

            _externalDaliManager.CreateBallastsMemberOfGroups();
        }

        /// <summary>
        /// All system devices matched to this address are unmatched first, whatever their instance,
        /// because unMatchAll is true and the 0xff instance is then not compared. The line command
        /// is skipped for an unknown line.
        /// </summary>
        public void DeleteDeviceShortAddress(Guid lineId, DaliProtocolType protocolType, byte shortAddress)
        {
            // find connected live instances of input device
            UnMatchDevicesByDaliAddress(lineId, protocolType, shortAddress, 0xff, true);

            ExternalDaliLine line = GetDaliLine(lineId);
            line?.DeleteDeviceShortAddress(protocolType, shortAddress);
        }

        /// <summary>
        /// Devices matched to the old address are unmatched before the line changes the address, so
        /// no system device keeps pointing at the old one.
        /// </summary>
        public void ModifyDeviceShortAddress(Guid lineId, DaliProtocolType protocolType, byte oldShortAddress, byte newShortAddress)
        {
            // find connected live instances of input device and delete it
            UnMatchDevicesByDaliAddress(lineId, protocolType, oldShortAddress, 0xff, true);

            ExternalDaliLine line = GetDaliLine(lineId);
            line?.ModifyRealDeviceShortAddress(protocolType, oldShortAddress, newShortAddress);
        }

        public void RescanDevice(Guid lineId, DaliProtocolType protocolType, byte shortAddress)
        {
            ExternalDaliLine line = GetDaliLine(lineId);
            line?.RescanRealDevice(protocolType, shortAddress);
        }

        public void ResetDevice(Guid lineId, DaliProtocolType protocolType, byte shortAddress)
        {
            ExternalDaliLine line = GetDaliLine(lineId);
            line?.ResetRealDevice(protocolType, shortAddress);
        }

        public void RemoveRealDevice(Guid lineId, DaliProtocolType protocolType, byte shortAddress)
        {
            // find connected live instances of input device and delete it
            UnMatchDevicesByDaliAddress(lineId, protocolType, shortAddress, 0xff, true);

            ExternalDaliLine line = GetDaliLine(lineId);
            line?.RemoveRealDevice(protocolType, shortAddress);
        }

        /// <summary>
        /// A live device counts as offline when its parent live device is offline, or when it has
        /// no parent and is offline itself. Matched system devices are unmatched before removal.
        /// </summary>
        public void RemoveAllDisconnectedRealDevices(Guid lineId)
        {
            ExternalDaliLine line = GetDaliLine(lineId);
            if (line == null)
            {
                return;
            }

            List<DaliDeviceAddress> addressesToRemove = new List<DaliDeviceAddress>();
            List<ISystemDevice> sysDevicesToDisconnect = new List<ISystemDevice>();
            // Create a copy of the live devices because the RemoveRealDevice() method will modify the live device list.
            ILiveDaliDevice[] liveDevices = line.GetLiveDevices();
            foreach (ILiveDaliDevice liveDevice in liveDevices)
            {
                if ((liveDevice.ParentLiveDevice != null) ? !liveDevice.ParentLiveDevice.IsOnline : !liveDevice.IsOnline)
                {
                    if (liveDevice.HasSystemDevice)
                    {
                        UnMatchDevice(liveDevice.GetSystemDevice());
                    }
                    // Addresses are collected first and removed in a second pass, after the loop
                    // over the live devices has finished.
                    addressesToRemove.Add(new DaliDeviceAddress(lineId, liveDevice.RealDeviceAddress.ProtocolType, liveDevice.RealDeviceAddress.ShortAddress, 0xff));
                }
            }

            foreach (DaliDeviceAddress address in addressesToRemove)
            {
                line?.RemoveRealDevice(address.ProtocolType, address.ShortAddress);
            }
        }

        /// <summary>
        /// Removes every live device of the line whose protocol matches the input type: Osm selects
        /// DaliOsm, and any other input type selects DaliPoll. Matched system devices are unmatched
        /// first.
        /// </summary>
        public void RemoveAllInputDevices(ExternalDaliLine externalDaliLine, DaliLineInputType lineInputType)
        {
            if (externalDaliLine == null)
            {
                return;
            }

            DaliProtocolType protocolType = lineInputType == DaliLineInputType.Osm ? DaliProtocolType.DaliOsm : DaliProtocolType.DaliPoll;

            List<DaliDeviceAddress> addressesToRemove = new List<DaliDeviceAddress>();

            // Create a copy of the live devices because the RemoveRealDevice() method will modify the live device list.
            ILiveDaliDevice[] liveDevices = externalDaliLine.GetLiveDevices();
            foreach (ILiveDaliDevice liveDevice in liveDevices)
            {
                if (liveDevice.RealDeviceAddress.ProtocolType == protocolType)
                {
                    if (liveDevice.HasSystemDevice)
                    {
                        UnMatchDevice(liveDevice.GetSystemDevice());
                    }

                    addressesToRemove.Add(new DaliDeviceAddress(
                        externalDaliLine.LineId,
                        liveDevice.RealDeviceAddress.ProtocolType,
                        liveDevice.RealDeviceAddress.ShortAddress,
                        0xff));
                }
            }
            foreach (DaliDeviceAddress address in addressesToRemove)
            {
                externalDaliLine?.RemoveRealDevice(address.ProtocolType, address.ShortAddress);
            }
        }

        /// <summary>
        /// Unmatches every DALI system device whose line-input address has the given line, protocol
        /// and short address. The instance number is compared only when unMatchAll is false.
        /// </summary>
        public void UnMatchDevicesByDaliAddress(Guid lineId, DaliProtocolType protocolType, byte shortAddress, byte instanceNo, bool unMatchAll)
        {
            foreach (ISystemDevice systemDevice in DaliDevices)
            {
                if (!DaliTypes.IsDaliDevice(systemDevice))
                {
                    continue;
                }

                IBusInterface busIface = systemDevice.FindSoleInterface(DaliLineInputBusInterface.Type);

                if (busIface == null)
                {
                    continue;
                }

                DaliDeviceAddress da = ((IAttributedElement)busIface).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);

                if (da.LineEngineId != lineId)
                {
                    continue;
                }
                if (da.ProtocolType != protocolType)
                {
                    continue;
                }
                if (da.ShortAddress != shortAddress)
                {
                    continue;
                }

                // If we don't remove all but the device instance is matching
                if (!unMatchAll && da.InstanceNo != instanceNo)
                {
                    continue;
                }

                // DaliDevices is iterated directly, so UnMatchDevice must not add or remove items
                // from that collection.
                UnMatchDevice(systemDevice);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnDeviceStateChanged(DaliDeviceStateEventArgs e)
        {
            DeviceStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Subscribes to NameChanged of every non-null group of every layout and records it for
        /// later unsubscription. Callers unregister first. A second call without that would add
        /// each group twice, and every rename would then reach the handler twice.
        /// </summary>
        internal void RegisterLayoutGroup()
        {
            // Gets grouped devices from serialized layout.
            // In order to recreate the device group after stop addressing operation
            foreach (Layout layout in _layoutModel.Layouts)
            {
                foreach (LayoutGroup deviceGroup in layout.Groups)
                {
                    if (deviceGroup != null)
                    {
                        deviceGroup.NameChanged += _layoutGroup_NameChanged;
                        _registeredLayoutGroups.Add(deviceGroup);
                    }
                }
            }
        }

        /// <summary>
        /// A null bus, or a bus whose ID is already in the table, is ignored. The line input type
        /// is read from the bus before the engine is created.
        /// </summary>
        internal void CreateLineEngine(IBus bus, bool startEngine)
        {
            if (bus == null)
            {
                return;
            }

            if (_externalLinesInt.ContainsKey(bus.ID))
            {
                return;
            }

            DaliLineInputType lineInputType = ((IAttributedElement)bus).GetAttributeValue(DaliLineBus.AttributeLineInputType);
            // The engine is created inside the owned manager as an externally managed task, keyed
            // by the bus ID.
            IDaliLineEngine lineEngine = _externalDaliManager.AddDaliLine(((IAttributedElement)bus).ID, lineInputType, TaskManageType.External);

            // DecWaitingForMassInitializingDeviceCounter is handed to the line, which is how lines
            // report their devices to the shared mass-initialization counter.
            ExternalDaliLine line =
                new ExternalDaliLine(
                    lineEngine,
                    _deviceManager,
                    _externalDaliManager,
                    bus.Name,
                    DecWaitingForMassInitializingDeviceCounter,
                    _dataCollector,
                    _dateTimeProvider);

            // Both subscriptions are undone in RemoveLineEngine before the line is disposed.
            lineEngine.DevicesChanged += line.OnDevicesChanged;
            line.DeviceStateChanged += ExternalLine_DeviceStateChanged;

            // Keyed by the engine's ID, which is the key GetDaliLine and RemoveLineEngine look up.
            _externalLinesInt.Add(lineEngine.Id, line);

            ExternalLineAdded?.Invoke(this, new ExternalDaliLineEventArgs(ExternalDaliLineEventArgs.EventKind.Added, line));

            // The engine thread is only started on request. Otherwise the line exists but the
            // engine stays idle.
            if (startEngine)
            {
                lineEngine.StartEngineThread();
            }
        }

        /// <summary>
        /// Makes the table match the bus list. A null or empty list clears everything. Otherwise
        /// lines missing from the list are removed and lines for new buses are created, while
        /// existing lines are left as they are. For example, with lines {A, B} and list {B, C}, A
        /// is removed, C is created and B is kept.
        /// </summary>
        internal void CreateLineEngine(List<IBus> busList, bool startLineEngine)
        {
            if (busList == null)
            {
                Clear();
                return;
            }

            if (busList.Count == 0)
            {
                Clear();
                return;
            }

            List<IBus> busNew = new List<IBus>();
            List<IBus> busExist = new List<IBus>();
            foreach (IBus bus in busList)
            {
                if (_externalLinesInt.ContainsKey(bus.ID))
                {
                    busExist.Add(bus);
                }
                else
                {
                    busNew.Add(bus);
                }
            }

            // Starts from all current line IDs and strikes out every bus still in the list,
            // leaving the lines to remove.
            List<Guid> externalDaliLineIdsOld = new List<Guid>(_externalLinesInt.Keys);
            foreach (IBus bus in busList)
            {
                externalDaliLineIdsOld.Remove(bus.ID);
            }

            foreach (Guid externalDaliLineIdOld in externalDaliLineIdsOld)
            {
                RemoveLineEngine(externalDaliLineIdOld);
            }

            foreach (IBus bus in busNew)
            {
                CreateLineEngine(bus, startLineEngine);
            }
        }

        /// <summary>
        /// Guid.Empty is ignored. For an unknown ID the manager is still asked to remove the line,
        /// while the dictionary removal and the disposal do nothing.
        /// </summary>
        internal void RemoveLineEngine(Guid id)
        {
            if (id == Guid.Empty)
            {
                return;
            }

            ExternalDaliLine line = GetDaliLine(id);

            if (line?.LineEngine != null)
            {
                line.LineEngine.DevicesChanged -= line.OnDevicesChanged;
            }

            if (line != null)
            {
                line.DeviceStateChanged -= ExternalLine_DeviceStateChanged;
            }

            // The engine is removed from the manager before the line is dropped and disposed.
            _externalDaliManager.RemoveDaliLine(id);
            _externalLinesInt.Remove(id);
            line?.Dispose();

            // Removing the last line reports Ready, since no engine is left to initialize.
            if (_externalLinesInt.Count == 0)
            {
                OnDaliManagerStateChanged(DaliManagerStateProgress.ManagerState.Ready);
            }

            // The Removed event is only raised for a line that existed and had an engine. Handlers
            // receive a line that has already been disposed.
            if (line?.LineEngine != null)
            {
                ExternalLineRemoved?.Invoke(this, new ExternalDaliLineEventArgs(ExternalDaliLineEventArgs.EventKind.Removed, line));
            }
        }

        internal void TryConnectDaliInterface(IDaliInterface li)
        {
            if (li == null)
            {
                return;
            }

            ConnectDaliInterface(li);
        }

        internal void TryDisconnectDaliInterface(IDaliInterface li)
        {
            if (li == null)
            {
                return;
            }

            DisconnectDaliInterface(li);
        }

        internal IDaliLineEngine GetBusEngine(Guid lineId)
        {
            return _externalDaliManager.GetDaliLineEngine(lineId);
        }

        internal void UpdateDeviceAddressAtVirtualDevice(Guid deviceId, DaliDeviceAddress da)
        {
            // Invalid addresses are ignored, so the virtual device keeps its previous short
            // address.
            if (da.IsValid)
            {
                _externalDaliManager.UpdateVirtualDeviceShortAddress(deviceId, da.LineEngineId, da.ProtocolType, da.ShortAddress, DoUpdateMemberInGroups);
            }
        }

        /// <summary>
        /// Routes the match to the line named in the device's line-input address. Nothing happens
        /// without that interface or for an unknown line.
        /// </summary>
        internal void DoTestMatchDevice(ISystemDevice systemDevice, IAttributeAccessorBase address)
        {
            IBusInterface nodeLink = systemDevice.FindSoleInterface(DaliLineInputBusInterface.Type);
            if (nodeLink != null)
            {
                DaliDeviceAddress da = ((IAttributedElement)nodeLink).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                if (_externalLinesInt.TryGetValue(da.LineEngineId, out ExternalDaliLine line))
                {
                    line.Match(systemDevice, address);
                }
            }
        }

        internal bool VirtualGroupContainsRealBallastLevels(Guid groupId)
        {
            return _externalDaliManager.CheckGroupRealBallastValuesAreInitialized(groupId);
        }

        private void UnMatchDevice(Guid lineId, DaliProtocolType protocolType, byte shortAddress)
        {
            ExternalDaliLine line = GetDaliLine(lineId);

            if (line == null)
            {
                return;
            }

            // Returns early when the line reports no matched system devices for this protocol and
            // short address.
            if (!line.GetMatchedLiveDeviceInstances(protocolType, shortAddress, out List<ISystemDevice> systemDevices))
            {
                return;
            }
            foreach (ISystemDevice systemDevice in systemDevices)
            {
                UnMatchDevice(systemDevice);
            }
        }

        /// <summary>
        /// Concatenates one Line element per line in the order of the table's values. With no lines
        /// the Lines element is empty.
        /// </summary>
        private string ExportXML()
        {
            string xml = string.Empty;
            foreach (ExternalDaliLine line in GetDaliLines())
            {
                xml += ExportLine(line);
            }

            return xml;
        }

        private static string ExportLine(ExternalDaliLine line)
        {
            ILiveDaliDevice[] devices = line.GetLiveDevices();
            string xml =
                "<Line Name=\"" + RemoveInvalidXmlChars(line.DisplayName) + "\">\n" +
                ExportDevices(devices) +
                "</Line>\n";

            return xml;
        }

        private static string ExportDevices(ILiveDaliDevice[] devices)
        {
            string xml = string.Empty;

            foreach (ILiveDaliDevice liveDaliDevice in devices)
            {
                // Only live devices of type Dali are exported. Ballasts become LightBall elements,
                // OSM inputs become Input elements, and everything else is left out.
                if (liveDaliDevice.DeviceType != LiveDeviceType.Dali)
                {
                    continue;
                }

                if (DaliBallastType.IsDaliBallastDeviceType(liveDaliDevice.Type))
                {
                    xml += ExportBallast(liveDaliDevice);
                    continue;
                }

                if (DaliOsmInputTypes.IsDaliOsmInputDeviceType(liveDaliDevice.Type))
                {
                    xml += ExportOsmInput(liveDaliDevice);
                }
            }

            return xml;
        }

        private static string ExportBallast(ILiveDaliDevice liveDaliDevice)
        {
            string colorRend = GetBallastColorType(liveDaliDevice);
            // Color is derived from the short address plus 100, so address 5 gives Color="105". A
            // color type from the system device takes precedence over the live device's render
            // flag.
            string xml =
                "<LightBall Name=\"" + RemoveInvalidXmlChars(liveDaliDevice.Name) + "\"\n" +
                "           Addr=\"" + liveDaliDevice.RealDeviceAddress.ShortAddress.ToString() + "\"\n" +
                "           Color=\"" + (liveDaliDevice.RealDeviceAddress.ShortAddress + 100).ToString() + "\"" +
                (string.IsNullOrEmpty(colorRend) ? GetColorRenderFlagString(liveDaliDevice) : colorRend) +
                "          />\n";

            return xml;
        }

        /// <summary>
        /// Returns CoolWhite for any device that is not a live ballast, and for ballasts with DT6
        /// dimming curve support. Only ballasts without that support get no flag.
        /// </summary>
        private static string GetColorRenderFlagString(ILiveDaliDevice liveDaliDevice)
        {
            // Non RGB live devices will use cool white render flag.
            ILiveDaliBallast liveDaliBallast = liveDaliDevice as ILiveDaliBallast;
            if (liveDaliBallast != null && !liveDaliBallast.IsDt6DimmingCurveSupport)
            {
                return string.Empty;
            }

            return " ColorRend=\"CoolWhite\"";
        }

        /// <summary>
        /// Returns an empty string when the live device has no system device or the color-type
        /// attribute is missing. Otherwise RGB maps to C, and RGBW and RGBWW map to R.
        /// </summary>
        private static string GetBallastColorType(ILiveDaliDevice liveDaliDevice)
        {
            ISystemDevice systemDevice = liveDaliDevice?.GetSystemDevice();
            if (systemDevice == null)
            {
                return string.Empty;
            }


            if (!systemDevice.TryGetAttributeValue(DaliBallastType.AttributeColorType, out DaliBallastColor daliDeviceColor))
            {
                return string.Empty;
            }

            // ColorTypes ByCfg,
            string colorType = string.Empty;
            switch (daliDeviceColor)
            {
                case DaliBallastColor.RGB:
                    colorType = "C";
                    break;
                case DaliBallastColor.RGBW:
                case DaliBallastColor.RGBWW:
                    colorType = "R";
                    break;
                case DaliBallastColor.Monochrome:
                case DaliBallastColor.ColorTemperature:
                case DaliBallastColor.RGBCCT:
                case DaliBallastColor.Xy:
                case DaliBallastColor.Rgbwaf:
                case DaliBallastColor.PrimaryN:
                    break;
                // Any color value not listed above throws, which aborts the whole export.
                default:
                    throw new ArgumentOutOfRangeException(nameof(daliDeviceColor), daliDeviceColor, null);
            }

            if (string.IsNullOrWhiteSpace(colorType)) // do not add render tags to single color devices
            {
                return string.Empty;
            }
            return " ColorRend=\"" + colorType + "\"";
        }

        private static string ExportOsmInput(ILiveDaliDevice liveDaliDevice)
        {
            // The Flash attribute uses the same rule as Color, the short address plus 100. The
            // input type name comes from DaliInputType.
            string xml =
                "<Input Name=\"" + RemoveInvalidXmlChars(liveDaliDevice.Name) + "\"\n" +
                "           Addr=\"" + liveDaliDevice.RealDeviceAddress.ShortAddress.ToString() + "\"\n" +
                "           Flash=\"" + (liveDaliDevice.RealDeviceAddress.ShortAddress + 100).ToString() + "\"\n" +
                "           Type=\"" + DaliInputType(liveDaliDevice.Type) + "\"/>\n";

            return xml;
        }

        /// <summary>
        /// Maps the three OSM input types to Switch, Presence and Light. Any other type gives an
        /// empty Type attribute.
        /// </summary>
        private static string DaliInputType(ISystemDeviceType deviceType)
        {
            // Color Types ByCfg,
            if (deviceType == DaliOsmInputTypes.DaliButton)
            {
                return "Switch";
            }
            if (deviceType == DaliOsmInputTypes.DaliPir)
            {
                return "Presence";
            }
            if (deviceType == DaliOsmInputTypes.DaliLightSensor)
            {
                return "Light";
            }
            return string.Empty;
        }

        /// <summary>
        /// Unmatches every DALI system device whose line-input address points to this line,
        /// whatever its protocol or short address.
        /// </summary>
        private void UnMatchDevicesOfLine(Guid lineId)
        {
            foreach (ISystemDevice systemDevice in DaliDevices)
            {
                if (!DaliTypes.IsDaliDevice(systemDevice))
                {
                    continue;
                }

                IBusInterface busIface = systemDevice.FindSoleInterface(DaliLineInputBusInterface.Type);

                if (busIface == null)
                {
                    continue;
                }

                DaliDeviceAddress da = ((IAttributedElement)busIface).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);

                if (da.LineEngineId == lineId)
                {
                    UnMatchDevice(systemDevice);
                }
            }
        }

        private void _waitingForMassInitializingDeviceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Reset sets the counter to 0 and the check then moves it to -1, so the timeout always
            // finishes the wait, even with devices still pending.
            ResetWaitingForMassInitializingDeviceCounter();
            CheckWaitingForMassInitializingDeviceCounterForZero();
        }

        private void OnManagerWaitForMassInitializingStarted()
        {
            Logger.Info("ManagerWaitForMassInitializingStarted");
            BeginDaliModelInitialize?.Invoke(this, EventArgs.Empty);
        }

        private void OnManagerWaitForMassInitializingFinished()
        {
            Logger.Info("ManagerWaitForMassInitializingFinished");
            EndDaliModelInitialize?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Setting the flag false before a show loads raises BeginDaliModelInitialize, and later
        /// manager calls receive false as the update flag.
        /// </summary>
        private void _showFileManager_PrepareLoad(object sender, EventArgs e)
        {
            DoUpdateMemberInGroups = false;
        }

        /// <summary>
        /// After loading, the wait ends here only if the counter is at 0. Otherwise pending lines
        /// or the timer end it.
        /// </summary>
        private void _showFileManager_FinishLoad(object sender, EventArgs e)
        {
            CheckWaitingForMassInitializingDeviceCounterForZero();
        }

        private void ExternalLine_DeviceStateChanged(object sender, DaliDeviceStateEventArgs e)
        {
            OnDeviceStateChanged(e);
        }

        /// <summary>
        /// Receives the group names changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void _layoutModel_LayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Drops all name subscriptions and subscribes again to the current groups, so that
            // added or removed groups are covered.
            UnregisterLayoutGroupOfLayoutList();

            RegisterLayoutGroup();
        }

        /// <summary>
        /// Unregisters the layout group of layout list.
        /// </summary>
        private void UnregisterLayoutGroupOfLayoutList()
        {
            foreach (LayoutGroup layoutGroup in _registeredLayoutGroups)
            {
                layoutGroup.NameChanged -= _layoutGroup_NameChanged;
            }
            _registeredLayoutGroups.Clear();
        }

        /// <summary>
        /// Every group whose NameChanged handler is attached, so it can be detached again.
        /// </summary>
        private readonly List<LayoutGroup> _registeredLayoutGroups = new List<LayoutGroup>();

        /// <summary>
        /// The IDs of the devices in DaliDevices, used to keep that collection free of duplicates.
        /// </summary>
        private readonly HashSet<Guid> _systemDevicesDict = new HashSet<Guid>();

        private void _daliManager_VirtualGroupBallastsReady(object sender, Guid e)
        {
            AllBallastsReady?.Invoke(this, e);
        }

        /// <summary>
        /// AllBallastsReady can be raised both here and from _daliManager_VirtualGroupBallastsReady
        /// for the same group.
        /// </summary>
        private void _daliManager_VirtualGroupIsInitialized(object sender, Guid e)
        {
            DaliVirtualGroupItemsChanged?.Invoke(sender, e);
            if (AreAllBallastsReady(e))
                AllBallastsReady?.Invoke(this, e);
        }

        private void _layoutGroup_NameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
        {
            // A sender that is not a LayoutGroup makes the cast throw. A null sender returns
            // without action.
            LayoutGroup layoutGroup = (LayoutGroup)sender;
            if (layoutGroup == null)
            {
                return;
            }

            // change group name in external dali manager, too
            if (layoutGroup.FunctionClass != DaliBallastFuncSpec.Class)
            {
                return;
            }

            _externalDaliManager.UpdateVirtualGroupDisplayName(layoutGroup.ID, e.NewValue);
        }

        /// <summary>
        /// Name changes of DALI ballasts update the virtual device's display name. Line-input-type
        /// changes of a DALI line bus go to the line-type handler. All other attributes are
        /// ignored.
        /// </summary>
        private void _systemModel_AttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.Attribute.Owner.Type == DaliBallastType.DaliBallast && e.Attribute.Descriptor == e.Attribute.Owner.NameAttributeDescriptor)
            {
                _externalDaliManager.UpdateVirtualDeviceDisplayName(e.Attribute.Owner.ID, (string)e.Attribute.GetValue());
            }
            else if (e.Attribute.Owner.Type == DaliLineBus.Type && e.Attribute.Descriptor == DaliLineBus.AttributeLineInputType)
            {
                DaliSymbolDecoderOne_LineInputTypeChanged(e.Attribute.Owner.ID, (DaliLineInputType)e.Attribute.GetValue());
            }
        }

        private void _daliManager_ManagerStateChanged(object sender, DaliManager.DaliManagerState e)
        {
            // Every manager state other than Ready is reported as Initializing.
            OnDaliManagerStateChanged(e == DaliManager.DaliManagerState.Ready ? DaliManagerStateProgress.ManagerState.Ready : DaliManagerStateProgress.ManagerState.Initializing);
        }

        private void OnDaliManagerStateChanged(DaliManagerStateProgress.ManagerState state)
        {
            DaliManagerStateChanged?.Invoke(this, new DaliManagerStateProgress(state));
        }

        private void _daliLine_InterfaceAdded(object sender, ValueEventArgs<IDaliInterface> e)
        {
            TryConnectDaliInterface(e.Value);
        }

        private void _daliLine_InterfaceRemoved(object sender, ValueEventArgs<IDaliInterface> e)
        {
            TryDisconnectDaliInterface(e.Value);
        }

        /// <summary>
        /// When the input type really changes, the devices of the old protocol are removed before
        /// the new type is stored. For example, switching to Osm removes all DaliPoll devices of
        /// the line.
        /// </summary>
        private void DaliSymbolDecoderOne_LineInputTypeChanged(Guid lineId, DaliLineInputType lineInputType)
        {
            ExternalDaliLine existingLine = GetDaliLine(lineId);
            if (existingLine != null && existingLine.LineInputType != lineInputType)
            {
                RemoveAllInputDevices(existingLine,
                    lineInputType == DaliLineInputType.Osm ? DaliLineInputType.Poll : DaliLineInputType.Osm);

                existingLine.LineInputType = lineInputType;
            }
        }

        private void _groupChannelsManager_GroupCreated(object sender, ChannelGroupEventArgs e)
        {
            ChannelGroupSpec cg = e.GroupSpec;

            if (cg.FunctionClass != DaliBallastFuncSpec.Class)
            {
                return;
            }

            // A new ballast group is only added here. Its members reach the manager through
            // GroupChannelsChanged or ResynchronizeGroups.
            _externalDaliManager.AddVirtualGroup(cg.Id, cg.Name, DoUpdateMemberInGroups);

            HashSet<Guid> groupMembers = new HashSet<Guid>();
            foreach (IDeviceFunction deviceMember in cg.Items)
            {
                DeviceFunction member = (DeviceFunction)deviceMember;
                groupMembers.Add(member.BusInterface.Device.ID);
            }
        }

        private void _groupChannelsManager_GroupDeleted(object sender, ChannelGroupEventArgs e)
        {
            ChannelGroupSpec cg = e.GroupSpec;

            if (cg.FunctionClass != DaliBallastFuncSpec.Class)
            {
                return;
            }

            // Groups of other function classes were never added, so they are not removed either.
            _externalDaliManager.RemoveVirtualGroup(cg.Id, DoUpdateMemberInGroups);
        }

        private void _groupChannelsManager_GroupChannelsChanged(object sender, ChannelGroupEventArgs e)
        {
            ChannelGroupSpec cg = e.GroupSpec;

            if (cg.FunctionClass == DaliBallastFuncSpec.Class)
            {
                // Rebuilds the full member set from the group's functions.
                // UpdateVirtualGroupMembers replaces the set rather than adding to it.
                HashSet<Guid> groupMembers = new HashSet<Guid>();
                foreach (IDeviceFunction deviceMember in cg.Items)
                {
                    DeviceFunction member = (DeviceFunction)deviceMember;
                    groupMembers.Add(member.BusInterface.Device.ID);
                }

                _externalDaliManager.UpdateVirtualGroupMembers(cg.Id, groupMembers, DoUpdateMemberInGroups);

                DaliGroupMemberChanged?.Invoke(this, new GroupMemberEventArgs(cg.Id));
            }
        }

        /// <summary>
        /// Returns false for a null configuration, a short address of 64 or more (so only 0 to 63
        /// pass), or an unknown line. Light ballasts are accepted without any line call. Device
        /// types other than light ballast and input throw.
        /// </summary>
        bool IExternalDaliManager.AssignLineDeviceConfiguration(Guid guid, byte shortAddress, IDaliDeviceConfiguration daliDeviceConfiguration)
        {
            if (daliDeviceConfiguration == null)
                return false;

            if (shortAddress >= 64)
                return false;

            var externalDaliLine = GetDaliLine(guid);

            if (externalDaliLine == null)
                return false;

            var internalDaliDeviceConfigurationProperty = daliDeviceConfiguration as IDaliDeviceConfigurationInternal;

            switch (daliDeviceConfiguration.DeviceType)
            {
                case DaliDeviceTypes.LightBallast:
                    break;
                case DaliDeviceTypes.Input:
                    // An input-type configuration that does not implement the input-configuration
                    // interface still returns true, without assigning anything.
                    if (daliDeviceConfiguration is IDaliInputConfiguration daliInputConfig)
                    {
                        if (daliDeviceConfiguration is DaliDeviceConfiguration daliDeviceConfig)
                        {
                            daliDeviceConfig.AssignMemoryBanks();
                        }

                        // The initial properties are copied only when the configuration also
                        // implements the internal interface. Otherwise the list stays empty.
                        List<DaliKeyValuePair> initialProperties = new List<DaliKeyValuePair>();
                        if (internalDaliDeviceConfigurationProperty != null)
                        {
                            foreach (var keyPair in internalDaliDeviceConfigurationProperty.Properties)
                            {
                                initialProperties.Add(new DaliKeyValuePair(keyPair.Key, keyPair.Value));
                            }
                        }

                        // Instance slots follow the position in the Instances list. An unknown
                        // instance type leaves its slot empty but still advances the index. For
                        // example, [PushButton, unknown, Motion] gives {0: Button, 2: Pir}.
                        byte instanceNo = 0;
                        var instanceTypes = new Dictionary<byte, Tuple<DaliInputInstanceType, Guid>>();
                        foreach (var instanceType in daliInputConfig.Instances)
                        {
                            switch (instanceType)
                            {
                                case InputInstanceTypes.PushButton:
                                    instanceTypes[instanceNo] = new Tuple<DaliInputInstanceType, Guid>(DaliInputInstanceType.Button, Guid.Empty);
                                    break;
                                case InputInstanceTypes.Motion:
                                    instanceTypes[instanceNo] = new Tuple<DaliInputInstanceType, Guid>(DaliInputInstanceType.Pir, Guid.Empty);
                                    break;
                                case InputInstanceTypes.LightSensor:
                                    instanceTypes[instanceNo] = new Tuple<DaliInputInstanceType, Guid>(DaliInputInstanceType.Light, Guid.Empty);
                                    break;
                                case InputInstanceTypes.AbstractInput:
                                    instanceTypes[instanceNo] = new Tuple<DaliInputInstanceType, Guid>(DaliInputInstanceType.Abstract, Guid.Empty);
                                    break;
                                case InputInstanceTypes.Switch:
                                    instanceTypes[instanceNo] = new Tuple<DaliInputInstanceType, Guid>(DaliInputInstanceType.Switch, Guid.Empty);
                                    break;
                                default:
                                    break;
                            }

                            instanceNo++;
                        }

                        // create and assign a dali device configuration task to the line engine.
                        externalDaliLine.LineEngine.AssignDeviceConfig(
                            DaliProtocolType.DaliPoll,
                            shortAddress,
                            0xff,
                            Guid.Empty,
                            DaliDeviceType.Input,
                            instanceTypes,
                            initialProperties);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return true;
        }

        /// <summary>
        /// An immutable snapshot of a manager state with optional progress bounds. Its fields are
        /// readonly and set only by the constructors.
        /// </summary>
        public class DaliManagerStateProgress
        {
            public enum ManagerState
            {
                Ready,
                Initializing
            }

            public readonly double Minimum;

            public readonly double Maximum;

            public readonly double Progress;

            public readonly ManagerState State;

            public DaliManagerStateProgress(ManagerState state, double progress,
                double minimum, double maximum)
            {
                State = state;
                Progress = progress;
                Minimum = minimum;
                Maximum = maximum;
            }

            /// <summary>
            /// Progress, Minimum and Maximum are all zero.
            /// </summary>
            public DaliManagerStateProgress(ManagerState state)
                : this(state, .0, .0, .0)
            {
            }

            /// <summary>
            /// Copies all four fields of the source, which must not be null.
            /// </summary>
            public DaliManagerStateProgress(DaliManagerStateProgress source)
                : this(source.State, source.Progress, source.Minimum, source.Maximum)
            {
            }
        }
    }
}
