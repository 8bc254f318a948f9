/*
 * Supplies property-grid data for devices, accepting managed devices, system devices, live devices
 * and fixture selections as subjects. It keeps a list of data proxies and a set of attribute
 * accessors queued for update, each with its own lock object. SetMainSubject replaces the subject,
 * drops pending updates and calls UpdateDataItems. It then moves event subscriptions from the
 * previous subject to the new one. The constructor also hooks the device manager's interface
 * changes and the system model's attribute changes, which stay attached whatever the subject is.
 */
using Sympholight.PropertyEditor.LayoutModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using Torverex.Devices;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Properties;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;
using SympholightCore.AppConfiguration;
using SympholightCore.Modbus;
using ActiproSoftware.Windows.Data.PropertyGrid;

namespace Sympholight.PropertyEditor.SystemModel
{
    public partial class DeviceDataFactory : SpecificTypeDataFactory
    {
        #region [------ Categories ------]

        /// <summary>
        /// These category names are static and writable; only the two group categories get a value
        /// in this file, so the others stay null until something assigns them.
        /// </summary>
        public static string CategorySympholight;
        public static string CategoryNetworkPort1;
        public static string CategoryNetworkPort2;
        public static string CategoryInfo;
        public static string CategoryPortConfiguration;
        public static string CategoryAddressMapping;
        public static string CategoryStatus;
        public static string CategoryNetwork;
        public static string CategoryEthernet;
        public static string CategoryWifi;
        public static string CategoryWifiCredentials;
        public static string CategoryLightControl;
        public static string CategoryAuthentication;
        public static string CategoryExtended;
        public static string CategorySettings;
        public static string CategoryDeviceSettings;
        public static string CategorySensors;
        public static string CategorySerialRs232;
        public static string CategorySerialRs485;
        public static string CategoryDmx;
        public static string CategoryEpix;
        public static string CategoryAnalogInput;
        public static string CategoryAnalogOutput;
        public static string CategoryDigitalInput;
        public static string CategoryRelay;
        public static string CategoryModbus;
        public static string CategoryLineMapping;
        public static string CategoryDali;
        public static string CategoryDaliBallast;
        public static string CategoryDaliBallastColorTemperature;
        public static string CategoryDaliInputDevice;
        public static string CategoryDaliInputGeneric;
        public static string CategoryDaliInputAbsolute;
        public static string CategoryDaliInputPushButton;
        public static string CategoryDaliInputLightSensor;
        public static string CategoryDaliInputOccupancySensor;
        public static string CategoryCaptureSettings;
        public static string CategoryGroupMembership = @"Groups";
        public static string CategoryGroupsDescription = @"Group descriptions";

        #endregion

        #region [------ Converters ------]

        static readonly PhysicalAddressToStringConverter MacToStringConverter = new PhysicalAddressToStringConverter();
        /// <summary>
        /// Converters are built once from descriptor bounds and shared by every factory instance.
        /// </summary>
        static readonly DoubleToDoubleMinMaxConverter EmergencyLightTestTimeConverter = new DoubleToDoubleMinMaxConverter(
            DaliAttributeDescriptors.AttributeEmergencyLightTestTime.MinValue,
            DaliAttributeDescriptors.AttributeEmergencyLightTestTime.MaxValue);
        /// <summary>
        /// The range spans two descriptors: the lower bound comes from the minimum-power
        /// attribute's MinValue and the upper bound from the maximum-power attribute's MaxValue.
        /// </summary>
        static readonly DoubleToDoubleMinMaxConverter ElectricPowerConverter = new DoubleToDoubleMinMaxConverter(
            DaliBallastType.AttributeElectricPowerMin.MinValue,
            DaliBallastType.AttributeElectricPowerMax.MaxValue, true);
        static readonly IntToIntMinMaxConverter IntToIntEmergencyLightTestTimeConverter = new IntToIntMinMaxConverter(
            DaliAttributeDescriptors.AttributeEmergencyLightTestTimeSecondsInt.MinValue,
            DaliAttributeDescriptors.AttributeEmergencyLightTestTimeSecondsInt.MaxValue);

        #endregion

        readonly IDevicesManager _deviceMan;
        readonly ISystemModel _systemModel;
        readonly ExternalModbusManager _modbusManager;
        readonly Sympholight.Editor.AddressEditor _addressEditor;
        readonly WireModel _wireModel;
        readonly IDirectXCapsUi _directXCapsUi;
        readonly Sympholight.Commands.ICommandManager _commandManager;
        readonly DateTimeProvider _sessionDateTimeProvider;
        /// <summary>
        /// Compared by reference in SetMainSubject to skip repeated calls with the same subject.
        /// </summary>
        object _mainSubject;
        /// <summary>
        /// Holds the managed device whose events are subscribed while it is the main subject, so
        /// they can be removed when the subject changes.
        /// </summary>
        IManagedDevice _deviceToReference;
        /// <summary>
        /// Set only when the subject is a fixture selection; just the display-name event is
        /// subscribed on it.
        /// </summary>
        IManagedDevice _deviceSubscribedToAsSelected;
        ILiveDaliDevice _liveDaliDeviceToReference;

        /// <summary>
        /// _lockAttrUpdate guards _delayedAttrToUpdate, as the clear in SetMainSubject shows.
        /// </summary>
        readonly object _lockAttrUpdate = new object();
        readonly object _lockDataItems = new object();
        /// <summary>
        /// A HashSet, so an accessor queued twice is held only once.
        /// </summary>
        readonly HashSet<IAttributeAccessorBase> _delayedAttrToUpdate = new HashSet<IAttributeAccessorBase>();
        readonly List<DeviceDataProxy> _dataItems = new List<DeviceDataProxy>();

        internal DeviceDataFactory(
            IDevicesManager deviceMan,
            ISystemModel systemModel,
            ExternalModbusManager modbusManager,
            Sympholight.Editor.AddressEditor addressEditor,
            Sympholight.Commands.ICommandManager commandManager,
            DateTimeProvider sessionDateTimeProvider,
            WireModel modbusMapping,
            IDirectXCapsUi directXCaps)
        {
            _deviceMan = deviceMan;
            _systemModel = systemModel;
            _modbusManager = modbusManager;
            _addressEditor = addressEditor;
            _wireModel = modbusMapping;
            _commandManager = commandManager;
            _sessionDateTimeProvider = sessionDateTimeProvider;
            _directXCapsUi = directXCaps;
            // These two handlers are attached on construction and do not depend on the current
            // subject.
            _deviceMan.InterfacesChanged += OnCachedDevicesChanged;
            _systemModel.AttributeChanged += OnGlobalAttributeChanged;
        }

        public override IEnumerable<Type> GetViableTypes()
        {
            // A live DALI device is also handled in SetMainSubject, through a cast to
            // ILiveDaliDevice.
            return new[] { typeof(IManagedDevice), typeof(SystemDevice), typeof(ILiveDevice), typeof(FixtureSelectionObject) };
        }

        public override void SetMainSubject(object subject)
        {
            // Returning early on the same subject also prevents every handler below from being
            // attached a second time.
            if (subject == _mainSubject) return;

            _mainSubject = subject;
            // Accessors queued for the previous subject are dropped under the lock before the data
            // items are rebuilt.
            lock (_lockAttrUpdate) { _delayedAttrToUpdate.Clear(); }

            // UpdateDataItems runs before the subscriptions are swapped, so the previous subject's
            // handlers are still attached while it runs.
            UpdateDataItems();

            // Unsubscribe from selected
            if (_deviceSubscribedToAsSelected != null)
            {
                // The same display-name handler serves both the selected device and the
                // managed-device subject.
                _deviceSubscribedToAsSelected.DisplayNameChanged -= OnDeviceDisplayNameChanged;
                _deviceSubscribedToAsSelected = null;
            }

            // Unsubscribe from peer
            if (_deviceToReference != null)
            {
                _deviceToReference.LiveDeviceChanged -= OnManagedDeviceLiveDeviceChanged;
                _deviceToReference.IsAvailableChanged -= OnDeviceOnlineOnAvailableChanged;
                _deviceToReference.IsOnlineChanged -= OnDeviceOnlineOnAvailableChanged;
                _deviceToReference.DisplayNameChanged -= OnDeviceDisplayNameChanged;
                _deviceToReference.LiveNameChanged -= OnDeviceDisplayNameChanged;
                _deviceToReference = null;
            }

            // Unsubscribe from dali
            if (_liveDaliDeviceToReference != null)
            {
                // The field is not cleared here because it is overwritten further down, whatever
                // the new subject is.
                _liveDaliDeviceToReference.IsLivePropertyEditableChanged -= OnDeviceOnlineOnAvailableChanged;
                _liveDaliDeviceToReference.LivePropertyChanged -= OnDeviceOnlineOnAvailableChanged;
            }

            // Check for subscription by selection
            var selection = subject as FixtureSelectionObject;
            // Only the first selected device is tracked. For example, with three fixtures
            // selected, only the managed device for index 0 gets the display-name handler.
            if (selection != null && selection.GetSelectedDevices().Count > 0)
            {
                var ssubscribeTo = selection.GetSelectedDevices()[0];
                if (ssubscribeTo != null)
                {
                    // If the device manager returns null for that device, no handler is attached
                    // and the field stays null until the next subject change.
                    _deviceSubscribedToAsSelected = _deviceMan.GetManagedDevice(ssubscribeTo);
                    if (_deviceSubscribedToAsSelected != null)
                    {
                        _deviceSubscribedToAsSelected.DisplayNameChanged += OnDeviceDisplayNameChanged;
                    }
                }
            }

            // Subscribe to managed device
            _deviceToReference = subject as IManagedDevice;
            // Five events are hooked: availability and online changes share one handler, and
            // display-name and live-name changes share another. Each one must be removed in the
            // unsubscribe block above, or handlers pile up across subject changes.
            if (_deviceToReference != null)
            {
                _deviceToReference.LiveDeviceChanged += OnManagedDeviceLiveDeviceChanged;
                _deviceToReference.IsAvailableChanged += OnDeviceOnlineOnAvailableChanged;
                _deviceToReference.IsOnlineChanged += OnDeviceOnlineOnAvailableChanged;
                _deviceToReference.DisplayNameChanged += OnDeviceDisplayNameChanged;
                _deviceToReference.LiveNameChanged += OnDeviceDisplayNameChanged;
            }

            // Subscribe to DaliDevice
            _liveDaliDeviceToReference = subject as ILiveDaliDevice;
            // The two casts are independent, so a subject implementing both IManagedDevice and
            // ILiveDaliDevice gets both sets of handlers.
            if (_liveDaliDeviceToReference != null)
            {
                _liveDaliDeviceToReference.IsLivePropertyEditableChanged += OnDeviceOnlineOnAvailableChanged;
                _liveDaliDeviceToReference.LivePropertyChanged += OnDeviceOnlineOnAvailableChanged;
            }
        }

        public override void SetMainSubjects(object[] subjects)
        {
            // With several subjects, the data items are rebuilt before the base class handles
            // them. _mainSubject and the event subscriptions are left as they were.
            UpdateDataItems();
            base.SetMainSubjects(subjects);
        }
    }
}
