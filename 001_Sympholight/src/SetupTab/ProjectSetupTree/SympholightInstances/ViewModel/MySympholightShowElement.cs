/*
 * Tree element for the locally running Sympholight instance. It reads its name and webserver
 * settings from the configuration object and reports the application's own assembly version. It
 * derives an aggregate connection status from the device manager's show-element interfaces. It
 * keeps one IsOnlineChanged subscription on each of those interfaces and re-subscribes whenever
 * the manager reports an interface change. Its commands forward to the parent view model's
 * RemoteControl. MySympholightShowElementPropertyGridData copies selected values from an element
 * once, at construction, to show them read-only in a property grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Net;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    /// <summary>
    /// Represent a Sympholight 5 AKA SympholightShow element
    /// </summary>
    public class MySympholightShowElement : TreeElement
    {
        private readonly IDevicesManager _devicesManager;
        private Boolean _isMuted;
        private SympholightDeviceStatus _status;
        private IManagedInterface[] _managedInterfaces;
        private readonly ISympholightConfigurationInternal _configuration;
        /// <summary>
        /// Version of the executing assembly, meaning this application's own version rather than a
        /// device's.
        /// </summary>
        private readonly Version _version = Assembly.GetExecutingAssembly().GetName().Version!;

        /// <summary> Initializes a new instance of the <see cref="MySympholightShowElement"/> class. </summary>
        /// <param name="configuration"></param>
        /// <param name="devicesManager">The device manager.</param>
        /// <param name="parentVm">The parent vm.</param>
        public MySympholightShowElement(ISympholightConfigurationInternal configuration, IDevicesManager devicesManager, SympholightInstanceControlViewModel parentVm)
            : base(parentVm)
        {
            _configuration = configuration;
            // Forwards the configuration's Name changes as this element's Name change; Cleanup
            // removes this and the manager handlers.
            _configuration.PropertyChanged += SympholightConfigurationOnPropertyChanged;

            _devicesManager = devicesManager;
            _devicesManager.IsMutedChanged += DevicesManagerOnIsMutedChanged;
            _devicesManager.InterfacesChanged += DevicesManagerInterfacesChanged;

            MuteCmd = new RelayCommand(ExecuteMuteCmd);
            OpenRemoteControlCmd = new RelayCommand(ExecuteOpenRemoteControlCmd);
            OpenSwaggerCmd = new RelayCommand(ExecuteOpenSwaggerCmd);
            OpenSchedulerCmd = new RelayCommand(ExecuteOpenSchedulerCmd);

            // Called with null arguments to make the first interface subscription and compute the
            // initial status; the handler does not read its arguments.
            DevicesManagerInterfacesChanged(null, null);
        }

        public ICommand MuteCmd { get; }
        public ICommand OpenRemoteControlCmd { get; }
        public ICommand OpenSwaggerCmd { get; }
        public ICommand OpenSchedulerCmd { get; }

        public String ModelInfo => $"v{Version.Major}.{Version.Minor} ({Version.ToString(3)})";

        public override String Name
        {
            // Placeholders in the stored name are replaced with the current user name and machine
            // name on each read; the stored value keeps the placeholders.
            get => SympholightConfiguration.Name.Replace("%%USERNAME%%", Environment.UserName).Replace("%%MACHINENAME%%", Environment.MachineName);
            set
            {
                SympholightConfiguration.Name = value;

                // Name change notification is queued through the dispatcher rather than raised
                // synchronously.
                DispatcherWrapper.InvokeAsync(OnUpdated);
            }
        }

        /// <summary>
        /// The IP Address the Sympolight instance is running its webserver on
        /// </summary>
        public IPAddress WebserverAddress =>
            IPAddress.TryParse(SympholightConfiguration.WebserverIpAddress, out var ipAddress) ? ipAddress : IPAddress.Loopback;

        /// <summary>
        /// The TCP port the Sympholight instance is running its Webserver on
        /// </summary>
        public Int32 WebserverPort => SympholightConfiguration.WebserverPort;

        public override Boolean IsEditable => false;

        public Boolean IsNewEngineEnabled => SympholightConfiguration.UsesNewEngine;


        public SympholightDeviceStatus Status
        {
            // While the new engine is in use, this reports NewEngine whatever the stored status
            // is; UpdateStatus keeps writing the stored value.
            get => IsNewEngineEnabled ? SympholightDeviceStatus.NewEngine : _status;
            set => SetPropertyAsync(ref _status, value);
        }

        public Version Version => _version;

        internal ISympholightConfigurationInternal SympholightConfiguration => _configuration;

        /// <summary>
        /// Detaches from every current interface, the configuration and the manager before the base
        /// cleanup, so none of them keeps calling into this element.
        /// </summary>
        public override void Cleanup()
        {
            // Cleanup handlers for external objects
            if (_managedInterfaces != null)
            {
                foreach (var managedInterface in _managedInterfaces)
                {
                    managedInterface.IsOnlineChanged -= OnIsOnlineChanged;
                }
            }

            // Cleanup handler for internal objects
            if (SympholightConfiguration != null)
            {
                SympholightConfiguration.PropertyChanged -= SympholightConfigurationOnPropertyChanged;
            }

            if (_devicesManager != null)
            {
                _devicesManager.IsMutedChanged -= DevicesManagerOnIsMutedChanged;
                _devicesManager.InterfacesChanged -= DevicesManagerInterfacesChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Checks in a fixed order, and the first match wins. Muted gives SearchDisabled; no
        /// show-element interfaces gives None; otherwise online interfaces are counted. Example: of
        /// 3 interfaces, 0 online gives NoDevicesConnected, 3 gives AllDevicesConnected and 2 gives
        /// PartialDevicesConnected.
        /// </summary>
        private void UpdateStatus()
        {
            if (_isMuted)
            {
                Status = SympholightDeviceStatus.SearchDisabled;
                return;
            }

            // Reads the interface list from the manager again instead of using the cached array.
            var managedInterfaces = _devicesManager.GetInterfaces().Where(_ => _.IsShowElement).ToArray();
            if (managedInterfaces.Length == 0)
            {
                Status = SympholightDeviceStatus.None;
                return;
            }

            var onlineDevicesAndInterfacesCount = managedInterfaces.Count(_ => _.IsOnline);
            if (onlineDevicesAndInterfacesCount == 0)
            {
                Status = SympholightDeviceStatus.NoDevicesConnected;
                return;
            }

            if (managedInterfaces.Length == onlineDevicesAndInterfacesCount)
            {
                Status = SympholightDeviceStatus.AllDevicesConnected;
                return;
            }

            Status = SympholightDeviceStatus.PartialDevicesConnected;
        }

        private void DevicesManagerOnIsMutedChanged(Object? sender, Boolean isMuted)
        {
            _isMuted = isMuted;
            UpdateStatus();
        }

        /// <summary>
        /// Unsubscribes the previous set before taking the new one, so removed interfaces stop
        /// triggering updates and kept interfaces are not subscribed twice.
        /// </summary>
        private void DevicesManagerInterfacesChanged(Object? sender, ListChangedEventArgs<IManagedDevice>? e)
        {
            if (_managedInterfaces != null)
            {
                foreach (var managedInterface in _managedInterfaces)
                {
                    managedInterface.IsOnlineChanged -= OnIsOnlineChanged;
                }
            }

            _managedInterfaces = _devicesManager.GetInterfaces().Where(_ => _.IsShowElement).ToArray();

            foreach (var managedInterface in _managedInterfaces)
            {
                managedInterface.IsOnlineChanged += OnIsOnlineChanged;
            }

            UpdateStatus();
        }

        private void OnIsOnlineChanged(object? sender, EventArgs e)
        {
            UpdateStatus();
        }

        private void SympholightConfigurationOnPropertyChanged(Object? sender, PropertyChangedEventArgs e)
        {
            // Only Name changes are forwarded; all other configuration property changes are
            // ignored here.
            if (e.PropertyName == nameof(Name))
            {
                OnPropertyChanged(nameof(Name));
            }
        }

        private void ExecuteMuteCmd(Object obj)
        {
            ParentViewModel.RemoteControl.ToggleMuteState(this);
        }

        private void ExecuteOpenRemoteControlCmd(Object obj)
        {
            ParentViewModel.RemoteControl.OpenUrl(this);
        }

        private void ExecuteOpenSwaggerCmd(Object obj)
        {
            ParentViewModel.RemoteControl.OpenSwagger(new IPAddress(new Byte[] { 127, 0, 0, 1 }), SympholightConfiguration.EnableRestHttps);
        }

        private void ExecuteOpenSchedulerCmd(Object obj)
        {
            ParentViewModel.RemoteControl.OpenScheduler(this);
        }

        private void OnUpdated()
        {
            OnPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// Read-only property grid data of a Sympholight Show element
    /// </summary>
    public class MySympholightShowElementPropertyGridData
    {
        /// <summary>
        /// Values are copied once in the constructor, so the grid shows a snapshot that does not
        /// follow later changes to the element.
        /// </summary>
        private readonly Version _softwareVersion;
        private readonly Guid _instanceId;
        private readonly String _name;
        private readonly Boolean _webServerEnabled;
        private readonly IPAddress? _webServerAddress;
        private readonly Int32 _webServerPort;

        public MySympholightShowElementPropertyGridData(MySympholightShowElement mySympholightShowElement)
        {
            _softwareVersion = mySympholightShowElement.Version;
            // Takes the name with the user-name and machine-name placeholders already replaced.
            _name = mySympholightShowElement.Name;

            _webServerAddress = mySympholightShowElement.WebserverAddress;
            _webServerPort = mySympholightShowElement.WebserverPort;

            var sympholightConfiguration = mySympholightShowElement.SympholightConfiguration;
            _instanceId = sympholightConfiguration.InstanceId;
            _webServerEnabled = sympholightConfiguration.IsWebserverEnabled;
        }

        /// <summary>
        /// Software Version
        /// </summary>
        [Category("Sympholight Configuration")]
        public Version SoftwareVersion => _softwareVersion;

        /// <summary>
        /// Instance ID
        /// </summary>
        [Category("Sympholight Configuration")]
        public Guid InstanceId => _instanceId;

        /// <summary>
        /// Name
        /// </summary>
        [Category("Sympholight Configuration")]
        public String? Name => _name;

        /// <summary>
        /// "Webserver Enabled", gets the value which determines if Webservice Enabled is checked or un-checked
        /// </summary>
        [Category("Sympholight Configuration")]
        public Boolean WebserverEnabled => _webServerEnabled;

        /// <summary>
        /// "WebService Address"
        /// </summary>
        [Category("Sympholight Configuration")]
        public IPAddress? WebserverAddress => _webServerAddress;

        /// <summary>
        /// "WebService Port"
        /// </summary>
        [Category("Sympholight Configuration")]
        public Int32 WebserverPort => _webServerPort;
    }
}
