using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Torverex.Contracts.Devices
{
    /// <summary>
    /// What is known about one controller.
    /// </summary>
    public interface IControllerInfo
    {
        bool IsInProject { get; }

        bool IsOnline { get; }

        bool IsAvailable { get; }

        /// <summary>
        /// Null when the controller does not tell.
        /// </summary>
        bool? IsInBootLoader { get; }

        bool IsUpdateAvailable { get; }

        bool IsCriticalUpdateAvailable { get; }

        IPAddress IpAddress { get; }

        IPAddress ConnectedTo { get; }

        PhysicalAddress MacAddress { get; }

        string LiveName { get; }

        string DisplayName { get; }

        string Type { get; }

        string Manufacturer { get; }

        string FirmwareVersion { get; }

        Guid Id { get; }

        ISensorInfo[] Sensors { get; }
    }
}
