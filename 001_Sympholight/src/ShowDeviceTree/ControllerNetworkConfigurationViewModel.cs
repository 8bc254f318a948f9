using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.ENet.Management;
using log4net;
using Sympholight.Annotations;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel;

namespace Sympholight.ShowDeviceTree
{
    ///<summary>
    ///The view model for the network configuration of the selected controllers.
    ///</summary>
    public sealed class ControllerNetworkConfigurationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The selected controllers and their live devices.
        /// </summary>
        private readonly IDictionary<IManagedDevice, ILiveDevice> _selection;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILog _logger;
        /// <summary>
        /// Object for locking the derived items from the _selection
        /// </summary>
        private readonly object _derivedItemsLock;
        /// <summary>
        /// Flag that determines if the Controller Network configuration is visible
        /// </summary>
        private bool _isControllerNetworkConfigVisible;

        /// <summary>
        /// A value indicating whether this view supports drag and drop in a way that needs treeview behavior
        /// </summary>
        private bool _isDraggingSupported;

        /// <summary>
        /// Is the configuration able to support DHCP
        /// </summary>
        private bool _supportsDhcpConfiguration;
        /// <summary>
        /// Are we getting conflicting Dhcp setting for the selection?
        /// </summary>
        private bool? _isDhcpEnabled;

        private string _ipAddress;
        private string _subnetMask;

        private bool _disposed;

        /// <summary>
        /// The owning dialog view model.
        /// </summary>
        private readonly NetworkConfigurationDialogViewModel _owner;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerNetworkConfigurationViewModel" /> class.
        /// </summary>
        /// <param name="owner">NetworkConfigurationDialogViewModel</param>
        /// <param name="selectedControllers">The selected controllers</param>
        public ControllerNetworkConfigurationViewModel(NetworkConfigurationDialogViewModel owner, IDictionary<IManagedDevice, ILiveDevice> selectedControllers, bool supportsDhcpConfiguration, ILog logger)
        {
            _derivedItemsLock = new object();
            _selection = selectedControllers;
            _logger = logger;
            _owner = owner;
            SupportsDhcpConfiguration = supportsDhcpConfiguration;
            _isDraggingSupported = true;
            
            // With one controller the address, mask and DHCP fields keep their defaults; only a
            // multi-selection is summarised from the devices, with differing octets shown as "X".
            if (_selection.Count > 1) // we should only update the ip address and subnet mask if this is a multi devices selection
            {
                IpAddress = UpdateMultiselectControllerSetting(_selection, Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.IpAddressProperty);
                SubnetMask = UpdateMultiselectControllerSetting(_selection, Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.SubnetMaskProperty);
                if (SupportsDhcpConfiguration)
                {
                    IsDhcpEnabled = UpdateSelectionDhcpConfiguration(_selection);
                }
            }

            // subscribe to the online state of each selected device.
            foreach (KeyValuePair<IManagedDevice, ILiveDevice> device in _selection)
            {
                // Each handler added here is removed either in Dispose or when that device goes
                // offline, so every live device must be subscribed exactly once.
                device.Value.IsOnlineChanged += OnIsOnlineChanged;
            }
        }

        /// <summary>
        /// Releases the event subscriptions on the selection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the event subscriptions on the selection.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && _selection != null)
                {
                    // The same lock guards Apply and the offline handler, so the selection is not
                    // walked while another thread removes from it.
                    lock (_derivedItemsLock)
                    {
                        foreach (KeyValuePair<IManagedDevice, ILiveDevice> device in _selection)
                        {
                            device.Value.IsOnlineChanged -= OnIsOnlineChanged;
                        }
                    }
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public NetworkConfigurationDialogViewModel Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the view supports Dhcp Configuration.
        /// </summary>
        public bool SupportsDhcpConfiguration
        {
            get { return _supportsDhcpConfiguration; }
            set
            {
                _supportsDhcpConfiguration = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null means the selected controllers disagree; Apply then leaves DHCP untouched on every
        /// device.
        /// </summary>
        public bool? IsDhcpEnabled
        {
            get { return _isDhcpEnabled; }
            set
            {
                _isDhcpEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        public String IpAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        public String SubnetMask
        {
            get { return _subnetMask; }
            set
            {
                _subnetMask = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controller network configuration is visible
        /// </summary>
        public bool IsControllerNetworkConfigVisible
        {
            get { return _isControllerNetworkConfigVisible; }
            set
            {
                _isControllerNetworkConfigVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is multi select.
        /// </summary>
        /// <value><c>true</c> if this instance is multi select; otherwise, <c>false</c>.</value>
        public bool IsMultiSelect
        {
            get { return _selection.Count > 1; }
        }


        /// <summary>
        /// Applies the new configuration
        /// </summary>
        public bool Apply(out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Parse throws on the "X" placeholder of a multi-selection, so the user must type
                // a full address before Apply can succeed; the outer catch turns that into the
                // error message.
                IPAddress newIpAddress = IPAddress.Parse(IpAddress);
                IPAddress newSubnetMask = IPAddress.Parse(SubnetMask);

                byte[] bytes = newIpAddress.GetAddressBytes();
                if (bytes[bytes.Length - 1] + _selection.Count - 1 > 254 || _selection.Count > 254)
                {
                    errorMessage = "Resulting ip address values go out of range.";
                    return false;
                }

                // Counts every device visited, including ones skipped for having no configuration,
                // so each controller's offset matches its position in the selection.
                byte ipByteIncrement = 0;
                lock (_derivedItemsLock)
                {
                    foreach (KeyValuePair<IManagedDevice, ILiveDevice> device in _selection)
                    {
                        try
                        {
                            IDeviceConfiguration deviceConfig = device.Value.DeviceConfiguration;

                            if (deviceConfig != null)
                            {
                                // True for a multi-selection, where each controller gets its own
                                // consecutive address; false once only one controller remains,
                                // which then receives the typed address unchanged.
                                if (_isDraggingSupported)
                                {
                                    //we increment the ip address only if multi device
                                    IPAddress incremented;
                                    if (IncrementIpAddress(newIpAddress, out incremented, ipByteIncrement))
                                    {
                                        deviceConfig.SetPropertyValue(Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.IpAddressProperty, incremented);
                                    }
                                }
                                else
                                {
                                    deviceConfig.SetPropertyValue(Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.IpAddressProperty, newIpAddress);
                                }

                                deviceConfig.SetPropertyValue(Torverex.Devices.ENet.Management.ENet2DeviceConfigurationSympl.SubnetMaskProperty, newSubnetMask);
                                if (SupportsDhcpConfiguration)
                                {
                                    // A null value skips DHCP so a mixed selection is not forced
                                    // to one setting.
                                    if (IsDhcpEnabled.HasValue)
                                    {
                                        if (deviceConfig.CanWrite(ENet2DeviceConfigurationSympl.EnableDhcpProperty))
                                        {
                                            deviceConfig.SetPropertyValue(ENet2DeviceConfigurationSympl.EnableDhcpProperty, IsDhcpEnabled.Value);
                                        }
                                    }
                                }
                                deviceConfig.StartSaveConfiguration();
                            }
                        }
                        catch (ArgumentException)
                        {
                            // Only this device is skipped; the loop goes on with the remaining
                            // controllers and the method still returns true.
                            _logger.Error("Unable to save configuration for controller -  Presumed device is unreachable. Device Name: " + device.Value.Name + ". Exception is as follows:");
                        }
                        ipByteIncrement++;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Unable to configure network for controller. Exception is as follows: " + ex.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Called when [is online changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnIsOnlineChanged(object sender, EventArgs e)
        {
            var changedDevice = sender as ILiveDevice;
            string removedControllerName = string.Empty;
            if (changedDevice != null)
            {
                lock (_derivedItemsLock)
                {
                    foreach (KeyValuePair<IManagedDevice, ILiveDevice> device in _selection)
                    {
                        // Devices are matched by identifier string rather than by reference.
                        if (device.Value.GetIdentifierString().Equals(changedDevice.GetIdentifierString()))
                        {
                            removedControllerName = device.Value.Name;
                            device.Value.IsOnlineChanged -= OnIsOnlineChanged;

                            // Removing while enumerating is allowed only because the loop breaks
                            // at once afterwards; continuing would make the enumerator throw.
                            _selection.Remove(device);
                            break;
                        }
                    }
                }
            }

            if (!removedControllerName.Equals(string.Empty))
            {
                _logger.Error("Controller " + removedControllerName + " disconnected or went offline during configuration. This device has been omitted from the network configuration set.");
            }


            // The event may arrive off the UI thread, so the visible state is refreshed through
            // the dispatcher; without an application or dispatcher no refresh happens.
            System.Windows.Application.Current?
                .Dispatcher?
                .BeginInvoke(new Action(Device_StateChanged));
        }

        /// <summary>
        /// Returns the common DHCP setting of the controllers, or null if they differ.
        /// </summary>
        /// <param name="controllers">The controllers.</param>
        /// <returns>System.Nullable{System.Boolean}.</returns>
        private static bool? UpdateSelectionDhcpConfiguration(IDictionary<IManagedDevice, ILiveDevice> controllers)
        {
            bool? currentValue = null;
            foreach (var device in controllers)
            {
                // Devices without a configuration are ignored and do not make the result null. If
                // none has one, null is returned.
                if (device.Value.DeviceConfiguration != null)
                {
                    // The first configured device sets the reference value; it is then compared
                    // with itself, which always matches.
                    if (!currentValue.HasValue)
                    {
                        currentValue = device.Value.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.EnableDhcpProperty);
                    }

                    bool? nextValue = device.Value.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.EnableDhcpProperty);
                    // Returns at the first disagreement, since a single difference already makes
                    // the value mixed.
                    if (currentValue != nextValue)
                    {
                        currentValue = null;
                        return currentValue;
                    }
                }
            }
            return currentValue;
        }

        /// <summary>
        /// Method that retrieves a multivalue ip address
        /// </summary>
        /// <param name="controllers">IDictionary{ILiveDevice}</param>
        /// <param name="controllerConfigData">ControllerConfigData</param>
        /// <returns></returns>
        private static string UpdateMultiselectControllerSetting(IDictionary<IManagedDevice, ILiveDevice> controllers, PropertyDescriptor<System.Net.IPAddress> controllerConfigData)
        {
            //populate arrays wth first controller values and fill with ip's as is
            //if more controllers
            //-for each byte, compare if value is the same, if yes, record, if not, set to 255
            //build ip address form byte array

            int[] ipBytes = new int[4];
            bool firstLoop = true; //flag used to set the first loop
            bool[] lastByteIsSymbol = new bool[4];

            //iterate over existing controlers ad compare ip addresses
            foreach (var device in controllers)
            {
                if (device.Value.DeviceType == DeviceType.ENet2Device && device.Value.DeviceConfiguration != null)
                {
                    var ipAddress = device.Value.DeviceConfiguration.GetPropertyValue(controllerConfigData).GetAddressBytes();
                    if (firstLoop)
                    {
                        //set the default
                        firstLoop = false;
                        ipBytes[0] = ipAddress[0];
                        ipBytes[1] = ipAddress[1];
                        ipBytes[2] = ipAddress[2];
                        ipBytes[3] = ipAddress[3];
                    }

                    for (int j = 0; j < ipAddress.Length; j = j + 1)
                    {
                        // Once an octet differs it stays marked, so later devices cannot undo the
                        // mixed state.
                        if (!lastByteIsSymbol[j]) // if we know we are going to place a symbol, don't thrash about in the loop
                        {
                            if (ipAddress[j] != ipBytes[j]) // last ip address of controller selection is different added
                            {
                                lastByteIsSymbol[j] = true;
                                ipBytes[j] = 255;
                            }
                            else
                            {
                                ipBytes[j] = ipAddress[j];
                            }
                        }
                    }
                }
            }

            //build the string to which to set up this address
            string multiselectIp = string.Empty;
            for (int i = 0; i < ipBytes.Length; i = i + 1)
            {
                if (lastByteIsSymbol[i])
                {
                    multiselectIp = multiselectIp + @"X";
                }
                else
                {
                    multiselectIp = multiselectIp + ipBytes[i];
                }

                if (i < ipBytes.Length - 1)
                {
                    multiselectIp = multiselectIp + @".";
                }

            }

            return multiselectIp;
        }

        /// <summary>
        /// Method that increments an ip address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="newIpAddress"></param>
        /// <param name="incrementNumber"></param>
        /// <returns></returns>
        private static bool IncrementIpAddress(IPAddress ipAddress, out IPAddress newIpAddress, byte incrementNumber)
        {
            newIpAddress = IPAddress.None;
            var bytes = ipAddress.GetAddressBytes();
            // Only the last octet changes and no carry goes to the third octet. A byte addition
            // above 255 would wrap, which the range check in Apply prevents.
            if (bytes[bytes.Length - 1] < 255) //limit to 255
            {
                bytes[bytes.Length - 1] += incrementNumber; //increment with a value of the increasing number given how much controllers we have
                newIpAddress = new IPAddress(bytes);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        [NotifyPropertyChangedInvocator]
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Updates the dragging configuration.
        /// </summary>
        private void UpdateDraggingConfiguration()
        {
            // Once a multi-selection drops to one controller, Apply stops numbering addresses and
            // writes the entered address as typed.
            _isDraggingSupported = _selection.Count > 1;

            // With every controller gone there is nothing left to configure, so the panel is
            // hidden.
            if (_selection.Count == 0)
            {
                this.IsControllerNetworkConfigVisible = false;
            }
        }

        /// <summary>
        /// Refreshes the state after a device went offline.
        /// </summary>
        private void Device_StateChanged()
        {
            UpdateDraggingConfiguration();
        }

    }

}
