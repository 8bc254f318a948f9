using System;
using SympholightCore.ENet.Management;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using log4net;
using Sympholight.Annotations;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    /// <summary>
    /// Defines the Network configuration view model.
    /// </summary>
    public sealed class SympholightNetworkConfigurationViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The selected controllers
        /// </summary>
        private readonly IDictionary<ILiveENet2InterfaceSympholight, ILiveDevice> sympholights;

        /// <summary>
        /// Port configuration collection
        /// </summary>
        private readonly ObservableCollection<NetworkPortConfiguration> portConfigurations;

        /// <summary>
        /// The locker
        /// </summary>
        private readonly object locker;

        /// <summary>
        /// The ip address port1
        /// </summary>
        private string ipAddressPort1;

        /// <summary>
        /// The subnet mask port1
        /// </summary>
        private string subnetMaskPort1;

        /// <summary>
        /// The gateway port1
        /// </summary>
        private string gatewayPort1;

        /// <summary>
        /// The selected mode port1.
        /// </summary>
        private NetworkPortConfiguration? selectedModePort1;

        /// <summary>
        /// The selected mode port2.
        /// </summary>
        private NetworkPortConfiguration? selectedModePort2;

        /// <summary>
        /// The ip address port2
        /// </summary>
        private string ipAddressPort2;

        /// <summary>
        /// Defines if the port2 ip address is incremented for each controller.
        /// </summary>
        private bool incrementIpAddressPort2;

        /// <summary>
        /// The netmask port2
        /// </summary>
        private string subnetMaskPort2;

        /// <summary>
        /// The gateway port2
        /// </summary>
        private string gatewayPort2;

        /// <summary>
        /// The password
        /// </summary>
        private string password;

        /// <summary>
        /// The tear down
        /// </summary>
        private bool isTornDown;

        /// <summary>
        /// The subnet mask port1 caption
        /// </summary>
        private string subnetMaskPort1Caption;

        /// <summary>
        /// The gateway port1 caption
        /// </summary>
        private string gatewayPort1Caption;

        /// <summary>
        /// The ip address port1 caption
        /// </summary>
        private string ipAddressPort1Caption;

        /// <summary>
        /// The port selection caption
        /// </summary>
        private string selectedModePort1Caption;

        /// <summary>
        /// Defines if this ui is valid with multiple controllers
        /// </summary>
        private bool isMultiSelect;

        /// <summary>
        /// Defines if second port is available
        /// </summary>
        private bool isPort2Visible;

        /// <summary>
        /// The owner
        /// </summary>
        private readonly NetworkConfigurationDialogViewModel owner;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        /// Defines if the port1 ip address is incremented for each controller.
        /// </summary>
        private bool incrementIpAddressPort1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SympholightNetworkConfigurationViewModel" /> class
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="selectedSympholights">The selected sympholights.</param>
        /// <param name="supportsSecondPort">Defines if this device supports a second network port</param>
        /// <param name="logger">The logger.</param>
        public SympholightNetworkConfigurationViewModel(NetworkConfigurationDialogViewModel owner, IDictionary<ILiveENet2InterfaceSympholight, ILiveDevice> selectedSympholights, bool supportsSecondPort, ILog logger)
        {
            locker = new object();
            sympholights = selectedSympholights;
            this.logger = logger;
            portConfigurations = new ObservableCollection<NetworkPortConfiguration>
                              {
                                  NetworkPortConfiguration.Unconfigured,
                                  NetworkPortConfiguration.DHCP,
                                  NetworkPortConfiguration.Static
                              };

            this.owner = owner;
            isPort2Visible = supportsSecondPort;
            // By default port 1 is numbered upward per controller and port 2 gets the same address
            // on every controller.
            incrementIpAddressPort1 = true;
            incrementIpAddressPort2 = false;
            // With an empty selection, the fields and captions keep their defaults and no device
            // is read.
            if (sympholights.Count > 0)
            {
                this.SelectedModePort1 = GetPortConfiguration(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty);
                this.IpAddressPort1 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty);
                this.SubnetMaskPort1 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty);
                this.GatewayPort1 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty);
                // Captions use the two-port wording only when the second port is shown.
                if (this.IsPort2Visible)
                {
                    this.SelectedModePort2 = GetPortConfiguration(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty);
                    this.IpAddressPort2 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty);
                    this.SubnetMaskPort2 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty);
                    this.GatewayPort2 = GetIpAddress(this.sympholights, ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty);
                    ConfigurePort1Captions(true);
                }
                else
                {
                    ConfigurePort1Captions(false);
                }
            }

            // Multi-select is set from the count at construction time. Later removals update it
            // only through Refresh.
            this.IsMultiSelect = sympholights.Count > 1;
            // Handlers are added after the values are read, and TearDown removes them again.
            foreach (var pair in selectedSympholights)
            {
                pair.Value.IsOnlineChanged += this.OnIsOnlineChanged;
            }
        }

        /// <summary>
        /// The tear down
        /// </summary>
        public void Dispose()
        {
            this.TearDown(true);
        }

        /// <summary>
        /// Tears down the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void TearDown(bool disposing)
        {
            // A repeated Dispose does nothing. Handlers are removed under the lock so this cannot
            // overlap Apply or the online handler.
            if (!this.isTornDown)
            {
                if (disposing && this.sympholights != null)
                {
                    lock (locker)
                    {
                        foreach (var live in this.sympholights)
                        {
                            live.Value.IsOnlineChanged -= this.OnIsOnlineChanged;
                        }
                    }
                }

                isTornDown = true;
            }
        }

        /// <summary>
        /// Gets the port configuration collection.
        /// </summary>
        /// <value>
        /// The port configuration collection.
        /// </value>
        public ReadOnlyObservableCollection<NetworkPortConfiguration> PortConfigurationCollection
        {
            get
            {
                // A new read-only wrapper is created on every get, all over the same list of three
                // modes.
                return new ReadOnlyObservableCollection<NetworkPortConfiguration>(this.portConfigurations);
            }
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public NetworkConfigurationDialogViewModel Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is port2 visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is port2 visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsPort2Visible
        {
            get { return isPort2Visible; }
            set
            {
                isPort2Visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the mulitselect state
        /// </summary>
        /// <value>
        /// The muliselect state.
        /// </value>
        public bool IsMultiSelect
        {
            get
            {
                return isMultiSelect;
            }

            set
            {
                isMultiSelect = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected mode port1.
        /// </summary>
        /// <value>
        /// The selected mode port1.
        /// </value>
        public NetworkPortConfiguration? SelectedModePort1
        {
            get { return selectedModePort1; }
            set
            {
                selectedModePort1 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected port1 port configuration caption.
        /// </summary>
        /// <value>
        /// The selected port1 port configuration caption.
        /// </value>
        public string SelectedModePort1Caption
        {
            get { return selectedModePort1Caption; }
            set
            {
                selectedModePort1Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected mode port2.
        /// </summary>
        /// <value>
        /// The selected mode port2.
        /// </value>
        public NetworkPortConfiguration? SelectedModePort2
        {
            get { return selectedModePort2; }
            set
            {
                selectedModePort2 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ip address port1 caption.
        /// </summary>
        /// <value>
        /// The ip address port1 caption.
        /// </value>
        public string IpAddressPort1Caption
        {
            get { return ipAddressPort1Caption; }
            set
            {
                ipAddressPort1Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ip address port1.
        /// </summary>
        /// <value>
        /// The ip address port1.
        /// </value>
        public string IpAddressPort1
        {
            get { return ipAddressPort1; }
            set
            {
                ipAddressPort1 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ip address port2.
        /// </summary>
        /// <value>
        /// The ip address port2.
        /// </value>
        public string IpAddressPort2
        {
            get { return ipAddressPort2; }
            set
            {
                ipAddressPort2 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask port1 caption.
        /// </summary>
        /// <value>
        /// The subnet mask port1 caption.
        /// </value>
        public string SubnetMaskPort1Caption
        {
            get { return subnetMaskPort1Caption; }
            set
            {
                subnetMaskPort1Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask port1.
        /// </summary>
        /// <value>
        /// The subnet mask port1.
        /// </value>
        public string SubnetMaskPort1
        {
            get { return subnetMaskPort1; }
            set
            {
                subnetMaskPort1 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask port2.
        /// </summary>
        /// <value>
        /// The subnet mask port2.
        /// </value>
        public string SubnetMaskPort2
        {
            get { return subnetMaskPort2; }
            set
            {
                subnetMaskPort2 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the gateway port1 caption.
        /// </summary>
        /// <value>
        /// The gateway port1 caption.
        /// </value>
        public string GatewayPort1Caption
        {
            get { return gatewayPort1Caption; }
            set
            {
                gatewayPort1Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the gateway port1.
        /// </summary>
        /// <value>
        /// The gateway port1.
        /// </value>
        public string GatewayPort1
        {
            get { return gatewayPort1; }
            set
            {
                gatewayPort1 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the gateway port2.
        /// </summary>
        /// <value>
        /// The gateway port2.
        /// </value>
        public string GatewayPort2
        {
            get { return gatewayPort2; }
            set
            {
                gatewayPort2 = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the password, two way does not support reading.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            // Write-only because the bound password field cannot be read back. The value is kept
            // only until Apply passes it to each configuration.
            set { password = value; }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Applies the configuration to this object
        /// </summary>
        /// <param name="errorMessage">Contains the error message if this method returns with result false.</param>
        /// <returns>
        /// Returns true if the apply was successfully, or false if an error occurred
        /// </returns>
        public bool Apply(out string errorMessage)
        {
            errorMessage = string.Empty;

            IPAddress ipAddress1;
            IPAddress subnetMask1;
            IPAddress gateway1;
            int index;
            IPAddress ipAddress2;
            IPAddress subnetMask2;
            IPAddress gateway2;

            try
            {
                ipAddress1 = IPAddress.Parse(this.IpAddressPort1);
                subnetMask1 = IPAddress.Parse(this.SubnetMaskPort1);
                gateway1 = IPAddress.Parse(this.GatewayPort1);
                var bytes1 = ipAddress1.GetAddressBytes();
                // The last octet of port 1 is raised by one per controller, so the highest address
                // is base plus count minus one. For example, a base of .250 with 5 controllers
                // reaches .254 and passes, while 6 controllers would reach .255 and be rejected
                // below.
                int highestAddressPort1 = bytes1[bytes1.Length - 1] + sympholights.Count - 1;
                ipAddress2 = IPAddress.None;
                subnetMask2 = IPAddress.None;
                gateway2 = IPAddress.None;
                if (IsPort2Visible)
                {
                    ipAddress2 = IPAddress.Parse(this.IpAddressPort2);
                    subnetMask2 = IPAddress.Parse(this.SubnetMaskPort2);
                    gateway2 = IPAddress.Parse(this.GatewayPort2);
                    var bytes = ipAddress2.GetAddressBytes();
                    // Port 2 is checked in the same way even when its address is not incremented.
                    // A count above 254 is rejected on its own as well, which keeps every index
                    // small enough for the byte cast in the loop.
                    if (((bytes[bytes.Length - 1] + sympholights.Count) - 1) > 254 || sympholights.Count > 254)
                    {
                        errorMessage = "All controller ips have to end with an IPv4 address less than 255";
                        return false;
                    }
                }

                // No controller is touched until both ports have passed these checks, so a
                // rejected range leaves every device unchanged.
                if (highestAddressPort1 > 254 || sympholights.Count > 254)
                {
                    errorMessage = "All controller ips have to end with an IPv4 address less than 255";
                    return false;
                }

                index = 0;
                // OnIsOnlineChanged removes entries from the same dictionary under this lock.
                // Holding it stops the set from changing while it is being enumerated.
                lock (locker)
                {
                    foreach (var keyValuePair in sympholights)
                    {
                        // A controller without a configuration is skipped, but index still
                        // advances at the end of the loop. Each controller's address therefore
                        // depends on its position in the dictionary, not on how many were written.
                        var configuration = keyValuePair.Value.DeviceConfiguration;
                        if (configuration != null)
                        {
                            // An ArgumentException affects only this controller: it is logged and
                            // the loop goes on. Any other exception reaches the outer catch, and
                            // controllers earlier in the loop keep the save already started for
                            // them.
                            try
                            {
                                if (incrementIpAddressPort1)
                                {
                                    // The byte cast is within range because the count was capped
                                    // at 254 above. For example, base .10 at index 3 gives .13.
                                    if (TryGetDeviceIpAddress(ipAddress1, out var address, (byte)index))
                                    {
                                        configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty, address);
                                    }
                                }
                                else
                                {
                                    configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty, ipAddress1);
                                }

                                configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty, subnetMask1);
                                configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty, gateway1);
                                // A null mode means the selected controllers disagree on the mode,
                                // so each controller keeps its own mode.
                                if (this.SelectedModePort1.HasValue)
                                {
                                    configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty, this.SelectedModePort1.Value);
                                }

                                // Port 2 values are only parsed and written when the device has a
                                // second port. Otherwise they stay IPAddress.None and are never
                                // used.
                                if (IsPort2Visible)
                                {
                                    if (incrementIpAddressPort2)
                                    {
                                        if (TryGetDeviceIpAddress(ipAddress2, out var address2, (byte)index))
                                        {
                                            configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty, address2);
                                        }
                                    }
                                    else
                                    {
                                        configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty, ipAddress2);
                                    }

                                    configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty, subnetMask2);
                                    configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty, gateway2);
                                    if (this.SelectedModePort2.HasValue)
                                    {
                                        configuration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty, this.SelectedModePort2.Value);
                                    }
                                }

                                // The password is set before the save is started so that the save
                                // can use it. Configurations of other types are saved without it.
                                var sympholightConfiguration = configuration as ENet2DeviceConfigurationSympholight;
                                sympholightConfiguration?.SetPassword(password);
                                configuration.StartSaveConfiguration();
                            }
                            catch (ArgumentException)
                            {
                                logger.Error("Setting the ip address of device " + keyValuePair.Value.Name + "failed");
                            }
                        }

                        index += 1;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                errorMessage = "One or more addresses are invalid. Please check your entries. " + exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Handles the OnIsOnlineChanged event of the Live controller
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnIsOnlineChanged(object sender, EventArgs e)
        {
            // Any online state change removes the controller from the selection and unsubscribes
            // it, so an Apply afterwards no longer includes it. This dictionary is the one passed
            // to the constructor, so the caller's dictionary shrinks too.
            var device = sender as ILiveDevice;
            var name = string.Empty;
            if (device != null)
            {
                lock (locker)
                {
                    foreach (var live in this.sympholights)
                    {
                        // Devices are matched by identifier string rather than by reference.
                        if (live.Value.GetIdentifierString().Equals(device.GetIdentifierString()))
                        {
                            name = live.Value.Name;
                            live.Value.IsOnlineChanged -= this.OnIsOnlineChanged;
                            // Removing inside the foreach is allowed only because the loop breaks
                            // straight after.
                            this.sympholights.Remove(live);
                            break;
                        }
                    }
                }
            }

            if (!name.Equals(string.Empty))
            {
                logger.Error("Device " + name + "went offline");
            }

            // Refresh is queued on the application dispatcher so that property change events are
            // raised from there. When there is no application, no refresh happens.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(Refresh));
        }

        /// <summary>
        /// Configures the ui for port 1 configuration.
        /// </summary>
        /// <param name="hasSecondPort">if set to <c>true</c> the captions for a device with two ports are used.</param>
        private void ConfigurePort1Captions(bool hasSecondPort)
        {
            if (hasSecondPort)
            {
                // The two-port captions number the address as port 1 so that it can be told apart
                // from port 2.
                IpAddressPort1Caption = "IPv4-Address 1-1";
                GatewayPort1Caption = "Gateway 1-1";
                SelectedModePort1Caption = "IP-Address Config Port 1";
                SubnetMaskPort1Caption = "Subnet mask 1-1 (C21)";
            }
            else
            {
                IpAddressPort1Caption = "IPv4-Address";
                GatewayPort1Caption = "Gateway";
                SelectedModePort1Caption = "IP-Address Config";
                SubnetMaskPort1Caption = "Subnet mask (C21)";
            }
        }

        /// <summary>
        /// Gets the port configuration setting of the specified sympholights.
        /// </summary>
        /// <param name="selectedSympholights">The selected sympholights.</param>
        /// <param name="property">The property.</param>
        /// <returns>
        /// The port configuration setting
        /// </returns>
        private static NetworkPortConfiguration? GetPortConfiguration(IDictionary<ILiveENet2InterfaceSympholight, ILiveDevice> selectedSympholights, PropertyDescriptor<NetworkPortConfiguration> property)
        {
            // Returns the shared mode, or null when the controllers differ or none has a
            // configuration.
            NetworkPortConfiguration? result = null;
            foreach (var keyValuePair in selectedSympholights)
            {
                if (keyValuePair.Value.DeviceConfiguration != null)
                {
                    if (!result.HasValue)
                    {
                        result = keyValuePair.Value.DeviceConfiguration.GetPropertyValue(property);
                    }

                    NetworkPortConfiguration? networkPortSetting = result;
                    NetworkPortConfiguration networkPortConfiguration = keyValuePair.Value.DeviceConfiguration.GetPropertyValue(property);
                    // The first controller compares with itself. Any later controller with a
                    // different mode ends the search with null.
                    if (!(networkPortSetting.GetValueOrDefault() == networkPortConfiguration & networkPortSetting.HasValue))
                    {
                        return null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the ip address setting of the specified sympholights.
        /// </summary>
        /// <param name="selectedSympholights">The selected sympholights.</param>
        /// <param name="property">The property.</param>
        /// <returns>
        /// The ip address setting, with differing parts shown as *
        /// </returns>
        private static string GetIpAddress(IDictionary<ILiveENet2InterfaceSympholight, ILiveDevice> selectedSympholights, PropertyDescriptor<IPAddress> property)
        {
            var num = new int[4];
            bool isFirst = true;
            var flags = new bool[4];
            foreach (var t in selectedSympholights)
            {
                if (t.Value.DeviceType == LiveDeviceType.ENet2Sympholight && t.Value.DeviceConfiguration != null)
                {
                    byte[] addressBytes = t.Value.DeviceConfiguration.GetPropertyValue(property).GetAddressBytes();
                    if (isFirst)
                    {
                        isFirst = false;
                        // The first address seeds the comparison, so four octets are assumed and
                        // the property must hold an IPv4 address.
                        num[0] = addressBytes[0];
                        num[1] = addressBytes[1];
                        num[2] = addressBytes[2];
                        num[3] = addressBytes[3];
                    }

                    for (int j = 0; j < addressBytes.Length; j += 1)
                    {
                        // Once an octet is flagged as differing it stays at the 255 marker for the
                        // rest of the scan.
                        if (!flags[j])
                        {
                            if (addressBytes[j] != num[j])
                            {
                                flags[j] = true;
                                num[j] = 255;
                            }
                            else
                            {
                                num[j] = addressBytes[j];
                            }
                        }
                    }
                }
            }

            string result = string.Empty;
            for (int k = 0; k < num.Length; k += 1)
            {
                // An octet flagged as differing is printed as "*"; a shared 255 is printed as a
                // number.
                if (flags[k])
                {
                    result += "*";
                }
                else
                {
                    result += num[k];
                }

                if (k < num.Length - 1)
                {
                    result += ".";
                }
            }

            return result;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Determines whether the specified base IP address is valid.
        /// </summary>
        /// <param name="baseIPAddress">The base IP address.</param>
        /// <param name="deviceIPAddress">The new ip address of the sympholight with the index.</param>
        /// <param name="index">The index.</param>
        /// <returns>
        /// Returns true if the ip address is valid
        /// </returns>
        private static bool TryGetDeviceIpAddress(IPAddress baseIPAddress, out IPAddress deviceIPAddress, byte index)
        {
            // The index is added to the last octet only. The range check in Apply keeps the sum at
            // or below 254, so it does not wrap here.
            deviceIPAddress = IPAddress.None;
            var addressBytes = baseIPAddress.GetAddressBytes();
            // A base ending in 255 yields false, and the caller then leaves that controller's
            // address as it was.
            if (addressBytes[addressBytes.Length - 1] < 255)
            {
                addressBytes[addressBytes.Length - 1] += index;
                deviceIPAddress = new IPAddress(addressBytes);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refreshes this ui after a controller was removed
        /// </summary>
        private void Refresh()
        {
            // Only the drop to exactly one controller is handled here: captions switch to the
            // single-port wording even when a second port is shown.
            if (sympholights.Count == 1)
            {
                this.IsMultiSelect = false;
                ConfigurePort1Captions(false);
            }
        }
    }
}
