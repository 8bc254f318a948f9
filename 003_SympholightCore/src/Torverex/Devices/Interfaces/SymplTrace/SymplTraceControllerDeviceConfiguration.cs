using System;
using System.Net;
using Torverex.Base.Devices;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Devices.Interfaces.SymplTrace
{
    /// <summary>
    /// Configuration of a SymplTrace controller: its identifier and the address it is reached at,
    /// and, once the controller granted full access, the settings read from it (network, Wi-Fi,
    /// clock, asset tracking, DALI and light control).
    /// The controller is a device outside this tree: the link that logs in to it and reads its
    /// settings is a plain stand-in here. No access is granted, so only the identifier and the
    /// reachable address are registered and RefreshFromDevice leaves the values as they are.
    /// </summary>
    public class SymplTraceControllerDeviceConfiguration : DeviceConfiguration
    {
        public static readonly PropertyDescriptor<string> IdentifierProperty = new PropertyDescriptor<string>("Identifier", PropertyAccess.ReadOnly, false, "{0}", string.Empty);
        public static readonly PropertyDescriptor<IPAddress> ReachableAddressProperty = new PropertyDescriptor<IPAddress>("ReachableAddress", PropertyAccess.ReadOnly, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<string> VersionProperty = new PropertyDescriptor<string>("Version", PropertyAccess.ReadOnly, false, "{0}", string.Empty);
        public static readonly PropertyDescriptor<bool> EthernetEnableDhcpClientProperty = new PropertyDescriptor<bool>("EthernetEnableDhcpClient", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<IPAddress> EthernetIpAddressProperty = new PropertyDescriptor<IPAddress>("EthernetIpAddress", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> EthernetSubnetMaskProperty = new PropertyDescriptor<IPAddress>("EthernetSubnetMask", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> EthernetGatewayIpAddressProperty = new PropertyDescriptor<IPAddress>("EthernetGatewayIpAddress", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<bool> WifiEnableDhcpClientProperty = new PropertyDescriptor<bool>("WifiEnableDhcpClient", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<IPAddress> WifiIpAddressProperty = new PropertyDescriptor<IPAddress>("WifiIpAddress", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> WifiSubnetMaskProperty = new PropertyDescriptor<IPAddress>("WifiSubnetMask", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> WifiGatewayIpAddressProperty = new PropertyDescriptor<IPAddress>("WifiGatewayIpAddress", PropertyAccess.ReadWrite, false, "{0}", IPAddress.None);
        public static readonly PropertyDescriptor<string> WifiSsidProperty = new PropertyDescriptor<string>("WifiSsid", PropertyAccess.ReadWrite, false, "{0}", string.Empty);
        public static readonly PropertyDescriptor<string> WifiPasswordProperty = new PropertyDescriptor<string>("WifiPassword", PropertyAccess.ReadWrite, false, "{0}", string.Empty);
        public static readonly PropertyDescriptor<DateTime> SystemTimeProperty = new PropertyDescriptor<DateTime>("SystemTime", PropertyAccess.ReadWrite, false, "{0}", default(DateTime));
        public static readonly PropertyDescriptor<bool> EnableAssetTrackingProperty = new PropertyDescriptor<bool>("EnableAssetTracking", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<DaliBallastDimmingCurveType> DaliDimmingCurveProperty = new PropertyDescriptor<DaliBallastDimmingCurveType>("DaliDimmingCurve", PropertyAccess.ReadWrite, false, "{0}", default(DaliBallastDimmingCurveType));
        public static readonly PropertyDescriptor<double> DaliMinLevelProperty = new PropertyDescriptor<double>("DaliMinLevel", PropertyAccess.ReadWrite, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<bool> EnableLightControlProperty = new PropertyDescriptor<bool>("EnableLightControl", PropertyAccess.ReadWrite, false, "{0}", false);
        public static readonly PropertyDescriptor<int> RelayBehaviorProperty = new PropertyDescriptor<int>("RelayBehavior", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<double> LightControlIntensityOnProperty = new PropertyDescriptor<double>("LightControlIntensityOn", PropertyAccess.ReadWrite, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<double> LightControlIntensityOffProperty = new PropertyDescriptor<double>("LightControlIntensityOff", PropertyAccess.ReadWrite, false, "{0}", 0.0);
        public static readonly PropertyDescriptor<int> LightControlMotionDelayProperty = new PropertyDescriptor<int>("LightControlMotionDelay", PropertyAccess.ReadWrite, false, "{0}", 0);
        public static readonly PropertyDescriptor<bool> EnableIPv6Property = new PropertyDescriptor<bool>("EnableIPv6", PropertyAccess.ReadWrite, false, "{0}", false);

        public SymplTraceControllerDeviceConfiguration(StringPropertyDescriptor nameProperty, string identifier, IPAddress reachableAddress)
            : base(nameProperty)
        {
            RegisterProperty(NameProperty);
            RegisterProperty(IdentifierProperty);
            RegisterProperty(ReachableAddressProperty);
            SetPropertyValueInternal(IdentifierProperty, identifier ?? string.Empty);
            SetPropertyValueInternal(ReachableAddressProperty, reachableAddress ?? IPAddress.None);
        }

        /// <summary>
        /// True once the controller accepted the login; then its settings can be read and written.
        /// </summary>
        public bool HasFullAccessToDevice { get; private set; }

        /// <summary>
        /// Reads the settings from the controller (plain stand-in: without access nothing is read).
        /// </summary>
        public void RefreshFromDevice()
        {
            // Plain stand-in: the link that reads the controller's settings is not in this tree,
            // so the values stay as they are.
        }
    }
}
