namespace SympholightCore.ENet.Management
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal;
    using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
    using Torverex.Devices.Interfaces.Protocols.ENet.Management;

    /// <summary>
    /// Data an ENet interface takes from the platform: configuration, features, clock, engine
    /// timing, device events and counters.
    /// </summary>
    public interface IENetSympholightDataProvider
    {
        /// <summary>
        /// The only settable member here besides MasterClockDistance.
        /// </summary>
        bool AutomaticNodeReplacementMode { get; set; }

        ISympholightConfigurationInternal Configuration { get; }

        IPlatformFeatures PlatformFeatures { get; }

        IDateTimeProvider DateTimeProvider { get; }

        /// <summary>
        /// Gets the name of this ENet interface
        /// </summary>
        string LocalName { get; }

        /// <summary>
        /// Gets all IPs which are actual attached to this interface and may be used for ENet
        /// </summary>
        List<IPAddress> LocalIPsWithEnet { get; }

        /// <summary>
        /// Gets the related instance of the IONDataProvider
        /// </summary>
        SympholightHardwareBase HardwareBase { get; }

        /// <summary>
        /// Paired with DeviceLost; GetDeviceArray returns the known devices as an array.
        /// </summary>
        event EventHandler<ENetDeviceEventArgs> DeviceFound;

        event EventHandler<ENetDeviceEventArgs> DeviceLost;

        long EngineStartTime { get; }

        long EnginePosition { get; }

        /// <summary>
        /// A byte, so frame rates above 255 cannot be represented.
        /// </summary>
        byte EngineFps { get; }

        /// <summary>
        /// Gets and sets the distance of the clock between this interface and the clock master
        /// </summary>
        ushort MasterClockDistance { get; set; }

        /// <summary>
        /// Gets the sum of datagram which arrived "too late" at this interface
        /// </summary>
        int LateDatagrams { get; }

        /// <summary>
        /// Gets an array with all known ENet devices
        /// </summary>        
        IManagedENetInterface[] GetDeviceArray();

        /// <summary>
        /// Gets the current number of controllers in the show file.
        /// </summary>
        int ControllersInShow { get; }
        
        /// <summary>
        /// Gets the current number of connected controllers.
        /// </summary>
        int ConnectedControllers { get; }

        /// <summary>
        /// Gets if the platform is muted, so only api and other internal functions are running but no enet/dmx/etc..
        /// </summary>
        bool IsMuted { get; }
    }
}
