/*
 * Holds the editable network settings for one or more selected devices and writes them back to
 * each device's configuration. The constructor reads port 1 from every selected device, and port 2
 * when a second port is supported. It reduces each field to one shared value: differing address
 * octets become x and a differing mode becomes null. The view binds to the notifying properties,
 * and Apply parses the text, checks the increment range, sets each device's properties and starts
 * its save. Devices whose online state changes are removed from the shared dictionary under a
 * lock, and the UI follows through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;

using log4net;

using Sympholight.Annotations;

using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;

using Torverex.Base.Devices;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace Sympholight.ShowDeviceTree
{
    public sealed
    class SympholightNetworkConfigurationViewModel : INotifyPropertyChanged, IDisposable
    {
        //privates
        private readonly IDictionary<ManagedCooperationDevice, LiveDevice> selectedDevices;
        private readonly ILog log;
        private readonly ObservableCollection<NetworkPortConfiguration> portConfigurations;
        /// <summary>
        /// Guards enumeration of selectedDevices in Apply and Dispose against the removal in
        /// DeviceIsOnlineChanged. A dictionary modified during a foreach makes that enumeration
        /// throw.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool isNetworkConfigVisible = false;
        private bool isIncrementIpEnabledPort1 = false;

        #region private data

        /// <summary>
        /// The address strings hold dotted text such as "192.168.1.x" built by GetCommonAddress, or
        /// text the user typed. They are parsed only in Apply.
        /// </summary>
        private string ipAddressPort1;
        private string subnetMaskPort1;
        private string gatewayPort1;

        /// <summary>
        /// Null means the selected devices do not share one mode for that port; Apply then leaves
        /// each device's mode as it is.
        /// </summary>
        private NetworkPortConfiguration? selectedModePort1;
        private NetworkPortConfiguration? selectedModePort2;
        private string ipAddressPort2;

        private bool isIncrementIpEnabledPort2;
        private string subnetMaskPort2;
        private string gatewayPort2;
        /// <summary>
        /// Write-only. The control fills it from its password box, and Apply passes it to every
        /// device configuration that accepts a password.
        /// </summary>
        private string password;

        private bool isDisposed = false; //Dispose called or not

        /// <summary>
        /// These caption fields are switched between two wordings by
        /// IpClasslessAssignmentPort1Only.
        /// </summary>
        private string subnetMaskPort1Caption;
        private string gatewayPort1Caption;
        private string ipAddressPort1Caption;
        private string selectedModePort1Caption;

        private bool isMultiSelect;
        private bool isPort2Visible;

        private readonly NetworkConfigurationDialogViewModel ownerViewModel;

        #endregion private data

        /// <summary>
        ///     Constructor for the network configuration View Model.
        /// </summary>
        public SympholightNetworkConfigurationViewModel (NetworkConfigurationDialogViewModel owner,
                                                         IDictionary<ManagedCooperationDevice, LiveDevice> selectedSympholights,
                                                         bool supportsSecondPort,
                                                         ILog logger)
        {
            selectedDevices = selectedSympholights;
            log = logger;

            //initialize collection
            portConfigurations = new ObservableCollection<NetworkPortConfiguration>
                  {
                      NetworkPortConfiguration.Static,
                      NetworkPortConfiguration.Dhcp,
                      NetworkPortConfiguration.DhcpWithStaticFallback
                  };

            ownerViewModel = owner;
            // The field is set directly. No one can have subscribed to PropertyChanged yet, so a
            // notification would reach nobody.
            isPort2Visible = supportsSecondPort;

            IsIncrementIpEnabledPort1 = false;
            IsIncrementIpEnabledPort2 = false;

            // With an empty selection every address and mode stays null and the captions stay
            // unset, so the view shows empty fields.
            if (selectedDevices.Count > 0)
            {
                SelectedModePort1 = GetCommonConfiguration(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty);
                IpAddressPort1 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty);
                SubnetMaskPort1 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty);
                GatewayPort1 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty);

                #region port 2

                // IsPort2Visible still holds the supportsSecondPort argument here, so port 2 is
                // read only for hardware the caller marked as two-port.
                if (IsPort2Visible)
                {
                    SelectedModePort2 = GetCommonConfiguration(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty);
                    IpAddressPort2 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty);
                    SubnetMaskPort2 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty);
                    GatewayPort2 = GetCommonAddress(selectedDevices, ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty);

                    // With a second port, the port 1 captions use the full wording. Without one,
                    // they mark gateway and subnet mask as removed.
                    IpClasslessAssignmentPort1Only(false);
                }
                else
                {
                    IpClasslessAssignmentPort1Only(true);
                }

                #endregion port 2
            }

            // Computed after the reads, from the count at construction; later removals update it
            // through DoWorkTransitionUiBetweenSelectionSize.
            IsMultiSelect = (selectedDevices.Count > 1);

            //subscribe to online check for the selected sympholight
            foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> kvpDeviceSetting in selectedSympholights)
            {
                // Every selected device gets this handler. It is removed again either in Dispose
                // or when the handler itself drops that device.
                kvpDeviceSetting.Value.IsOnlineChanged += DeviceIsOnlineChanged;
            }
        }

        #region IDisposable data member

        public void Dispose ()
        {
            //Unsubscribe to IsOnline property changed event
            Dispose(true);
        }

        /// <summary>
        /// The only work is unsubscribing from the devices. The isDisposed flag turns every call
        /// after the first into a no-op.
        /// </summary>
        private void Dispose (bool owner)
        {
            if (isDisposed)
            {
                //Dispose has been called
                return;
            }

            if (owner)
            {
                if (selectedDevices != null)
                {
                    // Takes the same lock as the online handler, so a device is not unsubscribed
                    // twice while it is being removed.
                    lock (syncRoot)
                    {
                        foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> kvpDeviceSetting in selectedDevices)
                        {
                            kvpDeviceSetting.Value.IsOnlineChanged -= DeviceIsOnlineChanged;
                        }
                    }
                }
            }

            isDisposed = true;
        }

        #endregion IDisposable data member

        #region public methods

        /// <summary>
        ///     Gets the list of available modes for the ports
        /// </summary>
        public
        ReadOnlyObservableCollection<NetworkPortConfiguration> PortConfigurationCollection
        {
            // A new read-only wrapper is built on each get. Each wrapper views the same
            // three-entry list, which nothing changes after construction.
            get { return new ReadOnlyObservableCollection<NetworkPortConfiguration>(portConfigurations); }
        }

        /// <summary>
        ///     Gets or sets if the network configuration for the Sympholight is visible.
        /// </summary>
        public
        bool IsSympholightNetworkConfigVisible
        {
            get { return isNetworkConfigVisible; }
            set
            {
                isNetworkConfigVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets the reference to the owner of this viewmodel.
        /// </summary>
        public
        NetworkConfigurationDialogViewModel Owner
        {
            get { return ownerViewModel; }
        }

        /// <summary>
        ///     Gets or sets whether Port 2 of the Sympholights in the selection
        ///     support port 2 networking.
        /// </summary>
        public
        bool IsPort2Visible
        {
            get { return isPort2Visible; }
            set
            {
                isPort2Visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets whether more than one Sympholight is selected.
        /// </summary>
        public
        bool IsMultiSelect
        {
            get { return isMultiSelect; }
            set
            {
                isMultiSelect = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the current selected mode for the port1
        /// </summary>
        public
        NetworkPortConfiguration? SelectedModePort1
        {
            get { return selectedModePort1; }
            set
            {
                selectedModePort1 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the caption of the mode for the port1
        /// </summary>
        public
        string SelectedModePort1Caption
        {
            get { return selectedModePort1Caption; }
            set
            {
                selectedModePort1Caption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the current selected mode for the port2
        /// </summary>
        public
        NetworkPortConfiguration? SelectedModePort2
        {
            get { return selectedModePort2; }
            set
            {
                selectedModePort2 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets whether port1's IP Address will be auto-incremeted for multiselect
        /// </summary>
        public
        bool IsIncrementIpEnabledPort1
        {
            get { return isIncrementIpEnabledPort1; }
            set
            {
                // Only this setter skips the notification when the value is unchanged; the other
                // setters always raise PropertyChanged.
                if (value != isIncrementIpEnabledPort1)
                {
                    isIncrementIpEnabledPort1 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets whether port2's IP Address will be auto-incremeted for multiselect
        /// </summary>
        public
        bool IsIncrementIpEnabledPort2
        {
            get { return isIncrementIpEnabledPort2; }
            set
            {
                isIncrementIpEnabledPort2 = value;
                OnPropertyChanged();
            }
        }

        public
        string IpAddressPort1Caption
        {
            get { return ipAddressPort1Caption; }
            set
            {
                ipAddressPort1Caption = value;
                OnPropertyChanged();
            }
        }

        public
        string IpAddressPort1
        {
            get { return ipAddressPort1; }
            set
            {
                ipAddressPort1 = value;
                OnPropertyChanged();
            }
        }

        public
        string IpAddressPort2
        {
            get { return ipAddressPort2; }
            set
            {
                ipAddressPort2 = value;
                OnPropertyChanged();
            }
        }

        public
        string SubnetMaskPort1Caption
        {
            get { return subnetMaskPort1Caption; }
            set
            {
                subnetMaskPort1Caption = value;
                OnPropertyChanged();
            }
        }

        public
        string SubnetMaskPort1
        {
            get { return subnetMaskPort1; }
            set
            {
                subnetMaskPort1 = value;
                OnPropertyChanged();
            }
        }

        public
        string SubnetMaskPort2
        {
            get { return subnetMaskPort2; }
            set
            {
                subnetMaskPort2 = value;
                OnPropertyChanged();
            }
        }

        public
        string GatewayPort1Caption
        {
            get { return gatewayPort1Caption; }
            set
            {
                gatewayPort1Caption = value;
                OnPropertyChanged();
            }
        }

        public
        string GatewayPort1
        {
            get { return gatewayPort1; }
            set
            {
                gatewayPort1 = value;
                OnPropertyChanged();
            }
        }

        public
        string GatewayPort2
        {
            get { return gatewayPort2; }
            set
            {
                gatewayPort2 = value;
                OnPropertyChanged();
            }
        }

        public
        string Password
        {
            // There is no getter; the value is read only inside Apply.
            set { password = value; }
        }

        public
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Implements Apply logic
        /// </summary>
        public
        bool Apply (out string errorMessage)
        {
            // Contract: returns true with an empty message on success, or false with a message for
            // the dialog to show.
            errorMessage = string.Empty;

            try
            {
                //validate port1
                IPAddress ip1 = IPAddress.Parse(IpAddressPort1);
                IPAddress subnet1 = IPAddress.Parse(SubnetMaskPort1);
                IPAddress gateway1 = IPAddress.Parse(GatewayPort1);

                byte fourthOctetPort1 = ip1.GetAddressBytes()[ip1.GetAddressBytes().Length - 1];
                int max1 = fourthOctetPort1 + selectedDevices.Count - 1;

                //validate port2;

                IPAddress ip2 = IPAddress.None;
                IPAddress subnet2 = IPAddress.None;
                IPAddress gateway2 = IPAddress.None;

                if (IsPort2Visible)
                {
                    ip2 = IPAddress.Parse(IpAddressPort2);
                    subnet2 = IPAddress.Parse(SubnetMaskPort2);
                    gateway2 = IPAddress.Parse(GatewayPort2);

                    byte fourthOctetPort2 = ip2.GetAddressBytes()[ip2.GetAddressBytes().Length - 1];
                    // Port 2 is checked before port 1, so with both out of range only the port 2
                    // message is returned. More than 10 selected devices fails regardless of the
                    // octet.
                    if ((fourthOctetPort2 + selectedDevices.Count - 1 > 255) || (selectedDevices.Count > 10))
                    {
                        errorMessage = "You chose to auto-increment port2's IP address by 1, but doing so with the selected IP address would make one of the IP address end in a number larger than 255.  This can not be done.  Please specify another IP address for this port or deselect which device you want to configure first.";
                        return false;
                    }
                }

                // Both range checks finish before any device is touched, so a rejected Apply
                // leaves every device unchanged.
                if ((max1 > 255) || (selectedDevices.Count > 10))
                {
                    errorMessage = "You chose to auto-increment port1's IP address by 1, but doing so with the selected IP address would make one of the IP address end in a number larger than 255.  This can not be done.  Please specify another IP address for this port or deselect which device you want to configure first.";
                    return false;
                }

                #region Set for all selected

                byte counter = 0;
                lock (syncRoot)
                {
                    foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> selectedSympholight in selectedDevices)
                    {
                        DeviceConfiguration deviceConfiguration = selectedSympholight.Value.DeviceConfiguration;
                        // Devices without a configuration are skipped, but counter still advances
                        // below, so their address in the sequence is left unused rather than given
                        // to the next device.
                        if (null != deviceConfiguration)
                        {
                            try
                            {
                                #region port 1

                                if (IsIncrementIpEnabledPort1)
                                {
                                    IPAddress newIp1;
                                    // TryChangeIpBy refuses only when the typed last octet is 255.
                                    // In that case this device's IP is not written, but its subnet
                                    // mask, gateway and mode still are.
                                    if (TryChangeIpBy(ip1, out newIp1, counter))
                                    {
                                        deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty,
                                                                             newIp1);
                                    }
                                }
                                else
                                {
                                    //Keep the same IP for each
                                    deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty,
                                                                         ip1);
                                }

                                //Keep the same for all
                                deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty, subnet1);
                                deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty, gateway1);

                                // A null mode means the devices differed and nothing was chosen,
                                // so each device keeps its own mode.
                                if (SelectedModePort1.HasValue)
                                {
                                    deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty,
                                                                         SelectedModePort1.Value);
                                }

                                #endregion port 1

                                #region port 2

                                if (IsPort2Visible)
                                {
                                    if (IsIncrementIpEnabledPort2)
                                    {
                                        IPAddress newIp2;
                                        if (TryChangeIpBy(ip2, out newIp2, counter))
                                        {
                                            deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty,
                                                                                 newIp2);
                                        }
                                    }
                                    else
                                    {
                                        //Keep the same IP for each
                                        deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty,
                                                                             ip2);
                                    }

                                    //Keep the same for all
                                    deviceConfiguration.SetPropertyValue(
                                                                         ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty,
                                                                         subnet2);
                                    deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty, gateway2);

                                    if (SelectedModePort2.HasValue)
                                    {
                                        deviceConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty,
                                                                             SelectedModePort2.Value);
                                    }
                                }

                                #endregion port 2

                                //set password
                                (deviceConfiguration as ENet2DeviceConfigurationSympholight)?.SetPassword(password);
                                deviceConfiguration.StartSaveConfiguration();
                            }
                            catch (ArgumentException)
                            {
                                log.Error($"{selectedSympholight.Value.Name} - Could not set one or more IP addresses got this exception.");
                            }
                        }

                        // The limit of 10 devices checked above keeps this byte counter far from
                        // wrapping.
                        counter += 1;
                    }
                }

                #endregion Set for all selected
            }
            catch (Exception ex)
            {
                // The exception text is appended so the dialog shows the parse or device error to
                // the user.
                errorMessage = "Error occured while setting Sympholight network configuration : " + ex.Message;
                return false;
            }

            return true;
        }

        #endregion public methods

        /// <summary>
        ///     This method is called when one of the selected device goes offline
        /// </summary>
        private
        void DeviceIsOnlineChanged (object o, EventArgs e)
        {
            // The sender is expected to be the LiveDevice that raised IsOnlineChanged; any other
            // sender removes nothing but still triggers the UI update below.
            LiveDevice liveDevice = o as LiveDevice;
            string name = string.Empty;
            if (null != liveDevice)
            {
                lock (syncRoot)
                {
                    foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> selectedSympholight in selectedDevices)
                    {
                        //Look for the one that went offline
                        if (selectedSympholight.Value.GetIdentifierString().Equals(liveDevice.GetIdentifierString()))
                        {

                            name = selectedSympholight.Value.Name;

                            //Unsubscribe to IsOnline property changed event
                            selectedSympholight.Value.IsOnlineChanged -= DeviceIsOnlineChanged;

                            //Remove this one, it will not be configured
                            selectedDevices.Remove(selectedSympholight);
                            // The break is required. Removing an entry and then continuing the
                            // foreach over the same dictionary would throw.
                            break;
                        }
                    }
                }
            }

            // An empty name means no selected device matched, so nothing is logged.
            if (! name.Equals(string.Empty))
            {
                log.Error($"{name} went offline and will not be configured");
            }

            //Let the UI go afterwards
            Application.Current?.Dispatcher?.BeginInvoke(new Action(DoWorkTransitionUiBetweenSelectionSize));
        }

        /// <summary>
        ///     Method that sets the captions of the port 1 fields.
        /// </summary>
        private
        void IpClasslessAssignmentPort1Only (bool value)
        {
            // True selects the single-port wording, in which the gateway and subnet mask are
            // marked as removed. False restores the plain wording.
            if (value)
            {
                IpAddressPort1Caption = "IP address (up to three times port 1 max rate)";
                GatewayPort1Caption = "Gateway (Removed)";
                SelectedModePort1Caption = "Mode (IPARDU only for three times port1 speed)";
                SubnetMaskPort1Caption = "Subnet Mask (Removed)";
            }
            else
            {
                IpAddressPort1Caption = "IP address (of the network interface adapter)";
                GatewayPort1Caption = "Gateway";
                SelectedModePort1Caption = "Mode";
                SubnetMaskPort1Caption = "Subnet mask (of the network interface adapter)";
            }
        }

        /// <summary>
        ///     Method that iterates through all available devices and finds the common setting.
        ///     Also detects "mixed" (e.g. different value) settings, which are represented as null.
        /// </summary>
        private static
        NetworkPortConfiguration? GetCommonConfiguration (IDictionary<ManagedCooperationDevice, LiveDevice> liveSympholights,
                                                          PropertyDescriptor<NetworkPortConfiguration> property)
        {
            // The first device seeds the result, and each device is then compared with it; the
            // first mismatch gives null and stops the loop. For example, Static, Static, Dhcp
            // yields null, and an empty dictionary also yields null.
            NetworkPortConfiguration? result = null;
            foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> kvpDevice in liveSympholights)
            {
                if (result == null)
                {
                    // On the first device the seeded value is then compared with itself, so
                    // mismatches can only appear from the second device on.
                    result = kvpDevice.Value.DeviceConfiguration.GetPropertyValue(property);
                }

                NetworkPortConfiguration? v = result;
                NetworkPortConfiguration configuration = kvpDevice.Value.DeviceConfiguration.GetPropertyValue(property);

                if (v != configuration)
                {
                    result = null;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        ///     Method that iterates through all available devices and finds the common octets.
        ///     Octets that differ between devices are represented as "x".
        /// </summary>
        private static
        string GetCommonAddress (IDictionary<ManagedCooperationDevice, LiveDevice> liveSympholights, PropertyDescriptor<IPAddress> property)
        {
            // common holds the agreed value of each octet and different marks octets that
            // disagreed. The arrays are sized for the four bytes of an IPv4 address.
            int[] common = new int[4];
            bool first = true;
            bool?[] different = new bool?[4];
            foreach (KeyValuePair<ManagedCooperationDevice, LiveDevice> kvpDevice in liveSympholights)
            {
                // Only devices of type Sympholight are counted. If none are, first stays true and
                // the result is "x.x.x.x".
                if (kvpDevice.Value.DeviceType == CalraDor.Models.DeviceType.Sympholight)
                {
                    byte[] configuration = kvpDevice.Value.DeviceConfiguration.GetPropertyValue(property).GetAddressBytes();
                    if (first)
                    {
                        first = false;
                        // The first device's bytes seed common, so that device matches itself in
                        // the loop below.
                        Array.Copy(configuration, common, configuration.Length);
                    }

                    for (int i = 0; i < configuration.Length; i++)
                    {
                        // Once an octet is marked different, later devices cannot restore it to a
                        // common value.
                        if (different[i] == true)
                        {
                            continue;
                        }
                        if (configuration[i] != common[i])
                        {
                            different[i] = true;
                            common[i] = 0;
                        }
                        else
                        {
                            common[i] = configuration[i];
                        }
                    }
                }
            }

            string result = string.Empty;
            for (int i = 0; i < common.Length; i++)
            {
                // While first is still true no device was counted, so every octet prints as x.
                if (first || different[i] == true)
                {
                    result += @"x";
                }
                else
                {
                    result += common[i];
                }

                if (i < common.Length - 1)
                {
                    result += @".";
                }
            }

            return result;
        }

        /// <summary>
        ///     Invokes property change event based on the name of the caller.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private
        void OnPropertyChanged ([CallerMemberName] string name = null)
        {
            // CallerMemberName fills in the calling property's name, so each setter raises the
            // event for itself.
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (name));
        }

        /// <summary>
        ///     Attempt to change the last octet of the original address by a specific offset.
        /// </summary>
        private static
        bool TryChangeIpBy (IPAddress original, out IPAddress modifiedIdenninty, byte changeBy)
        {
            bool success;

            // On failure the out value is IPAddress.None, which Apply does not write.
            modifiedIdenninty = IPAddress.None;

            byte[] address = original.GetAddressBytes ();
            // Only a last octet of exactly 255 is refused. Apply's range check has already kept
            // the last octet plus the largest offset within 255.
            if (255 > address[address.Length - 1])
            {
                address[address.Length - 1] += changeBy;
                modifiedIdenninty = new IPAddress (address);
                success = true;
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        ///     Method that does work with resetting check boxes from select all networking,
        ///     or if just one network is selected to multiselect (e.g. just one sympholight to several)
        /// </summary>
        private
        void DoWorkTransitionUiBetweenSelectionSize ()
        {
            // Runs after a device leaves the selection. At one device the view returns to
            // single-select with the plain captions, and at zero the panel is hidden. At two or
            // more nothing changes.
            if (selectedDevices.Count == 1)
            {
                IsMultiSelect = false;
                IpClasslessAssignmentPort1Only (false);
            }
            else if (selectedDevices.Count == 0)
            {
                IsSympholightNetworkConfigVisible = false;
            }
        }
    }
}
