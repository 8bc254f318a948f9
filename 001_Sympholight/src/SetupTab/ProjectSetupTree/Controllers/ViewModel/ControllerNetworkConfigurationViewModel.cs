/*
 * Holds the editable network settings (IP address, subnet mask and an optional DHCP flag) for one
 * or more selected controllers, and writes them back to each controller's device configuration.
 * The constructor merges the controllers' current values into display strings, writing "*" for any
 * octet that differs, and subscribes to each controller's IsOnlineChanged event. Apply parses the
 * edited strings and pushes them to every controller, giving each a consecutive last octet when
 * allowSameIps is set. When a controller raises IsOnlineChanged it is removed from the shared
 * dictionary, and a dispatcher callback then recomputes allowSameIps and hides the panel once no
 * controllers remain. lockSelectedControllers guards the dictionary, and Dispose detaches the
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.ENet.Management;
using log4net;
using Sympholight.Annotations;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	public sealed class ControllerNetworkConfigurationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This is the same dictionary instance the caller passed in, not a copy, so removals made
        /// by HandleControllerIsOnlineChanged are visible to the caller too.
        /// </summary>
        private readonly IDictionary<IManagedDevice, ILiveDevice> selectedControllers;
        private readonly ILog s_logger;
        /// <summary>
        /// Serializes enumeration of selectedControllers in Apply and Dispose with the removal done
        /// in the IsOnlineChanged handler.
        /// </summary>
        private readonly object lockSelectedControllers = new object();
        private bool m_isControllerNetworkConfigVisible;
        /// <summary>
        /// When true, Apply gives each controller the base address plus its enumeration index. When
        /// false, every controller gets the parsed address unchanged. Starts true and is recomputed
        /// by HandleControllerAvailabilityChanged.
        /// </summary>
        private bool allowSameIps;
        /// <summary>
        /// Null means the controllers disagree on DHCP or none had a configuration. Apply then
        /// leaves the DHCP setting untouched.
        /// </summary>
        private bool? m_isDhcpEnabled;
        private string m_ipAddress;
        private string m_subnetMask;
        private bool m_supportsDhcpConfiguration;
        private bool disposed;
        private readonly NetworkConfigurationDialogViewModel owner;

        public ControllerNetworkConfigurationViewModel(NetworkConfigurationDialogViewModel owner, IDictionary<IManagedDevice, ILiveDevice> selectedControllers, bool supportsDhcpConfiguration, ILog logger)
        {
            this.selectedControllers = selectedControllers;
            s_logger = logger;
            this.owner = owner;
            SupportsDhcpConfiguration = supportsDhcpConfiguration;
            allowSameIps = true;

            // With no controllers, the address, mask and DHCP fields stay null, and Apply would
            // then fail when parsing.
            if (selectedControllers.Count > 0)
            {
                IpAddress = GetUnifiedIpAddressString(selectedControllers, ENet2DeviceConfigurationSympl.IpAddressProperty);
                SubnetMask = GetUnifiedIpAddressString(selectedControllers, ENet2DeviceConfigurationSympl.SubnetMaskProperty);
                if (SupportsDhcpConfiguration)
                {
                    IsDhcpEnabled = GetUnifiedIsDhcpEnabled(selectedControllers);
                }
            }

            // Each subscription made here is undone either by Dispose or by the handler itself
            // when that controller is removed.
            foreach (var controller in this.selectedControllers)
            {
                controller.Value.IsOnlineChanged += HandleControllerIsOnlineChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops, so the handlers are detached only
        /// once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && selectedControllers != null)
                {
                    lock (lockSelectedControllers)
                    {
                        foreach (var device in selectedControllers)
                        {
                            device.Value.IsOnlineChanged -= HandleControllerIsOnlineChanged;
                        }
                    }
                }

                disposed = true;
            }
        }
	    public NetworkConfigurationDialogViewModel Owner
	    {
	        get { return owner; }
	    }

		public bool SupportsDhcpConfiguration
		{
			get { return m_supportsDhcpConfiguration; }
			set
			{
				m_supportsDhcpConfiguration = value; 
                // Raises PropertyChanged on every set, even when the value is unchanged.
                // CallerMemberName supplies the property name.
                RaisePropertyChanged();
			}
		}

		public bool? IsDhcpEnabled
		{
			get { return m_isDhcpEnabled; }
			set
			{
				m_isDhcpEnabled = value;
                RaisePropertyChanged();
			}
		}

		public string IpAddress
		{
			get { return m_ipAddress; }
			set
			{
				m_ipAddress = value; 
                RaisePropertyChanged();
			}
		}

		public string SubnetMask
		{
			get { return m_subnetMask; }
			set
			{
				m_subnetMask = value; 
                RaisePropertyChanged();
			}
		}

		public bool IsControllerNetworkConfigVisible
		{
			get { return m_isControllerNetworkConfigVisible; }
			set
			{
				m_isControllerNetworkConfigVisible = value; 
                RaisePropertyChanged();
			}
		}
        /// <summary>
        /// Computed from the live dictionary count, so it can change as controllers are removed.
        /// </summary>
        public bool IsMultiSelect
        {
            get { return selectedControllers.Count > 1; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false with errorMessage set when validation or parsing fails. True means the
        /// loop ran, even if some controllers had no configuration or were skipped after an
        /// ArgumentException.
        /// </summary>
        public bool Apply(out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                // A null string, or one containing "*" from GetUnifiedIpAddressString, makes Parse
                // throw, and the outer catch turns that into an error message.
                var tmpIp = IPAddress.Parse(IpAddress);
                var tmpSubnet = IPAddress.Parse(SubnetMask);
                var ipBytes = tmpIp.GetAddressBytes();
                // Keeps the last octet from running past 255 once consecutive offsets are added.
                // Example: a last octet of 250 with 6 controllers gives 250 + 5 = 255, which is
                // accepted; with 7 controllers it gives 256, which is rejected.
                if (ipBytes[ipBytes.Length - 1] + (selectedControllers.Count - 1) > 255 || selectedControllers.Count > 255)
                {
                    errorMessage = "The host part of the IP range is not large enough for the number of devices selected or the sum is higher than 255.";
                    return false;
                }

                // This is the offset added to the last octet, and the count check above keeps it
                // within a byte.
                byte index = 0;
                lock (lockSelectedControllers)
                {
                    foreach (var controller in selectedControllers)
                    {
                        try
                        {
                            var coreConfiguration = controller.Value.DeviceConfiguration;
                            if (coreConfiguration != null)
                            {
                                if (allowSameIps)
                                {
                                    IPAddress ip;
                                    // If the base last octet is 255 (only possible with a single
                                    // controller), no address is written, but the mask and DHCP
                                    // are still set and saved.
                                    if (DoAddByteOffset(tmpIp, out ip, index))
                                    {
                                        coreConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty, ip);
                                    }
                                }
                                else
                                {
                                    coreConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty, tmpIp);
                                }

                                coreConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympl.SubnetMaskProperty, tmpSubnet);

                                if (SupportsDhcpConfiguration)
                                {
                                    // DHCP is written only when the user's value is definite and
                                    // the configuration reports the property as writable.
                                    if (IsDhcpEnabled.HasValue && coreConfiguration.CanWrite(ENet2DeviceConfigurationSympl.EnableDhcpProperty))
                                    {
                                        coreConfiguration.SetPropertyValue(ENet2DeviceConfigurationSympl.EnableDhcpProperty, IsDhcpEnabled.Value);
                                    }
                                }

                                // Called once per controller, after all of its properties are set.
                                coreConfiguration.StartSaveConfiguration();
                            }
                        }
                        catch (ArgumentException)
                        {
                            // An ArgumentException from one controller is logged and the loop
                            // moves on. Other exceptions go to the outer catch, by which point
                            // earlier controllers have already had StartSaveConfiguration called.
                            s_logger.Error($"Could not save configuration for {controller.Value.Name}. Property value might be out of range?");
                        }
                        // Incremented even after a failure, so each controller's offset matches
                        // its position in enumeration order.
                        index += 1;
                    }
                }

            }
            catch (Exception ex)
            {
                errorMessage = $"Exception trying to apply network configuration: {ex.Message}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any IsOnlineChanged from a selected controller, matched by identifier string, removes
        /// that controller from the selection and detaches this handler from it.
        /// </summary>
        private void HandleControllerIsOnlineChanged(object sender, EventArgs e)
        {
            var device = sender as ILiveDevice;
            string deviceName = string.Empty;
            if (device != null)
            {
                lock (lockSelectedControllers)
                {
                    foreach (var controller in selectedControllers)
                    {

                        if (controller.Value.GetIdentifierString().Equals(device.GetIdentifierString()))
                        {
                            deviceName = controller.Value.Name;
                            controller.Value.IsOnlineChanged -= HandleControllerIsOnlineChanged;
                            selectedControllers.Remove(controller);
                            // Leaving the loop right after Remove avoids continuing to enumerate a
                            // dictionary that was just modified.
                            break;
                        }
                    }
                }
            }
            if (!deviceName.Equals(string.Empty))
            {
                s_logger.Error($"{deviceName} is now online, this may be a problem if it is multiselected.");
            }
            // Posted to the UI dispatcher whether or not a match was found. If there is no current
            // Application, nothing runs.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(HandleControllerAvailabilityChanged));
        }

        /// <summary>
        /// Returns the shared DHCP flag of the controllers that have a configuration, or null if
        /// any two differ or none has one. Example: true, true, false gives null.
        /// </summary>
        private static bool? GetUnifiedIsDhcpEnabled(IDictionary<IManagedDevice, ILiveDevice> controllers)
        {
            bool? unified = null;
            foreach (var controller in controllers)
            {
                if (controller.Value.DeviceConfiguration != null)
                {
                    if (!unified.HasValue)
                    {
                        unified = controller.Value.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.
                            EnableDhcpProperty);
                    }

                    if (unified != controller.Value.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.
                        EnableDhcpProperty))
                    {
                        return null;
                    }
                }
            }
            return unified;
        }

        private static string GetUnifiedIpAddressString(IDictionary<IManagedDevice, ILiveDevice> controllers,
            PropertyDescriptor<IPAddress> propertyDescriptor)
        {
            var ipAddressBytes = new int[4];
            bool isFirstIp = true;
            // An octet's flag is set once a mismatch is seen for it; that octet then stays -1 and
            // is no longer compared.
            var isUnified = new bool[] {false, false, false, false};

            foreach (var controller in controllers)
            {
                if (controller.Value.DeviceType == LiveDeviceType.ENet2Sympl && controller.Value.DeviceConfiguration != null)
                {
                    byte[] updatedTempAddress = controller.Value.DeviceConfiguration.GetPropertyValue(propertyDescriptor).GetAddressBytes();
                    if (isFirstIp)
                    {
                        isFirstIp = false;
                        ipAddressBytes[0] = updatedTempAddress[0];
                        ipAddressBytes[1] = updatedTempAddress[1];
                        ipAddressBytes[2] = updatedTempAddress[2];
                        ipAddressBytes[3] = updatedTempAddress[3];
                    }
                    for (var i = 0; i < updatedTempAddress.Length;i++)
                    {
                        if (!isUnified[i])
                        {
                            if (updatedTempAddress[i] != ipAddressBytes[i])
                            {
                                isUnified[i] = true;
                                // -1 cannot be a byte value, so it marks the octet to be written
                                // as "*" below.
                                ipAddressBytes[i] = -1;
                                continue;
                            }
                            ipAddressBytes[i] = updatedTempAddress[i];
                        }
                    }
                }
            }

            var sb = string.Empty;
            for (var i = 0; i < ipAddressBytes.Length;i++)
            {
                if (ipAddressBytes[i] == -1)
                {
                    sb += "*";
                }
                else
                {
                    sb += ipAddressBytes[i].ToString();
                }

                if (i < ipAddressBytes.Length-1)
                {
                    sb += ".";
                }
            }
            return sb;
        }

        private static bool DoAddByteOffset(IPAddress original, out IPAddress ipAddress, byte byteOffset)
        {
            ipAddress = IPAddress.None;
            var ipBytes = original.GetAddressBytes();
            if (ipBytes[ipBytes.Length-1] < 255)
            {
                ipBytes[ipBytes.Length - 1] += byteOffset;
                ipAddress = new IPAddress(ipBytes);
                return true;
            }
            return false;
        }

		[NotifyPropertyChangedInvocator]
        private void RaisePropertyChanged([CallerMemberName] string memberName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// With one controller left, allowSameIps becomes false, so Apply writes the entered
        /// address unchanged. With none left, the configuration panel is hidden.
        /// </summary>
        private void HandleControllerAvailabilityChanged()
        {
            allowSameIps = selectedControllers.Count > 1;
            if (selectedControllers.Count == 0)
            {
                IsControllerNetworkConfigVisible = false;
            }
        }
	}
}
