/*
 * A base for tree elements that stand for a cooperation device. It adds a highlight flag gated by
 * one static switch for all elements, a notification event that subclasses raise, and a way to
 * gather every IP address the device is known by. Subclasses supply the managed and live device
 * objects that those addresses come from.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using ENetSympholightHardwareBase = Torverex.Contracts.Internal.SympholightHardwareBase;
using Torverex.Base.Devices;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.ENet.Management;
using SympholightCore.ENet.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;

using SympholightCore;

namespace Sympholight.ShowDeviceTree
{
    public
    abstract class SympholightShowElementBase : ShowElement
    {
        private bool isHighlighted;

        /// <summary>
        ///     Flag for turning on and off the highlighting functionality.
        /// </summary>
        public static bool HighlightConnectionMode { get; set; }

        /// <summary>
        ///     Implements our highlight property.
        /// </summary>
        public
        bool IsHighlighted
        {
            // Both reading and writing are gated by the switch. While HighlightConnectionMode is
            // off, reads return false and writes store false, so turning the mode back on does not
            // restore earlier highlights.
            get { return isHighlighted && HighlightConnectionMode; }
            set
            {
                bool previous = isHighlighted;
                isHighlighted = HighlightConnectionMode && value;

                // Notification happens only when the stored value actually changes.
                if (previous != isHighlighted)
                {
                    OnPropertyChanged ("IsHighlighted");
                }
            }
        }

        /// <summary>
        ///     Indicates if the element can be renamed.
        /// </summary>
        public
        override
        bool IsEditable
        {
            get
            {
                return true;
            }
        }

        public
        abstract ManagedCooperationDevice ManagedCooperationDevice { get; }

        public
        abstract LiveDevice LiveDevice { get; }

        public
        event EventHandler DeviceNotificationOccurred;

        public
        void ClearAllDeviceNotificationOccuredEventHandlers ()
        {
            // Assigning null inside the declaring class removes every subscriber at once.
            DeviceNotificationOccurred = null;
        }

        protected
        virtual void OnDeviceNotificationOccurred ()
        {
            DeviceNotificationOccurred?.Invoke (this, EventArgs.Empty);
        }

        public
        IReadOnlyCollection<string> GetIpAddresses ()
        {
            // A set is used so that ports sharing the main address are listed only once.
            HashSet<string> addresses = new HashSet<string>();

            LiveDevice liveDevice = LiveDevice;
            if (liveDevice != null)
            {
                DeviceConfiguration deviceConfiguration = liveDevice.DeviceConfiguration as DeviceConfiguration;
                if (deviceConfiguration != null)
                {
                    // Legacy configurations have one address. Sympholight configurations add the
                    // main address, plus port 1 for 2P hardware, and both ports for 2P2V hardware.
                    if (deviceConfiguration is ENet2DeviceConfigurationLegacy)
                    {
                        addresses.Add(deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationLegacy.IpAddressProperty).ToString());
                    }
                    else if ((deviceConfiguration is ENet2DeviceConfigurationSympholight) 
                        || (deviceConfiguration is LocalDeviceConfigurationSympholight))
                    {
                        addresses.Add(deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.IpAddressProperty).ToString());

                        ENetSympholightHardwareBase hardware = deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
                        if ((hardware == ENetSympholightHardwareBase.EnetSympholight2P) || (hardware == ENetSympholightHardwareBase.EnetSympholight2P2V))
                        {
                            addresses.Add(deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty).ToString());
                        }
                        if (hardware == ENetSympholightHardwareBase.EnetSympholight2P2V)
                        {
                            addresses.Add(deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty).ToString());
                        }
                    }
                }

                LiveENet2InterfaceSympholight liveSympholight = liveDevice as LiveENet2InterfaceSympholight;
                if (liveSympholight != null)
                {
                    // Extra addresses the live device reports are added as well.
                    foreach (IPAddress address in liveSympholight.AlternativeIpAddresses)
                    {
                        addresses.Add(address.ToString());
                    }
                }

                addresses.Remove(IPAddress.None.ToString());
                addresses.Remove(IPAddress.Any.ToString());
            }

            // Returns an empty collection when there is no live device.
            return addresses;
        }
    }
}
