using System;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// This class holds the data describing a sympholight instance
    /// </summary>
    internal class SyncData
    {
        #region member variables

        /// <summary>
        /// The host name
        /// </summary>
        internal string Host;

        /// <summary>
        /// The primary device IP
        /// </summary>
        internal IPAddress PrimaryDeviceIP;

        /// <summary>
        /// The secondary device IP
        /// </summary>
        internal IPAddress SecondaryDeviceIP;

        /// <summary>
        /// The MAC address
        /// </summary>
        internal PhysicalAddress MacAddress;

        /// <summary>
        /// The firmware version
        /// </summary>
        internal VersionNo FirmwareVersion;

        /// <summary>
        /// The hardware version
        /// </summary>
        internal VersionNo HardwareVersion;

        /// <summary>
        /// The sympholight hardware
        /// </summary>
        internal SympholightHardwareBase SympholightHardware;

        /// <summary>
        /// The current fan temperature
        /// </summary>
        internal ENetTemperature CurrentFanTemperature;

        /// <summary>
        /// The current case temperature
        /// </summary>
        internal ENetTemperature CurrentCaseTemperature;

        /// <summary>
        /// The current system status
        /// </summary>
        internal ENetSympholightSystemStatus CurrentSystemStatus;

        /// <summary>
        /// The current show session id
        /// </summary>
        internal Guid ShowSessionId;

        /// <summary>
        /// The saved id
        /// </summary>
        internal ushort SavedId;

        /// <summary>
        /// The current username
        /// </summary>
        internal string CurrentUsername;

        /// <summary>
        /// The current time
        /// </summary>
        internal DateTime CurrentTime;

        /// <summary>
        /// The day of the week
        /// </summary>
        internal int DayOfWeek;

        /// <summary>
        /// Flag if has show nodes
        /// </summary>
        internal bool HasShowNodes;

        /// <summary>
        /// Flag if cooperation is enabled
        /// </summary>
        internal bool CooperationEnabled;

        /// <summary>
        /// The time offset
        /// </summary>
        internal short CurrentTimeOffset;

        /// <summary>
        /// The timezone
        /// </summary>
        internal TimeZoneInfo TimeZone;

        /// <summary>
        ///The date time now
        /// </summary>
        internal DateTime DateTimeNow;

        /// <summary>
        /// Network port configuration of the default port; there is one more for the MacroScanner
        /// port below.
        /// </summary>
        internal NetworkPortConfiguration DefaultNetworkPort;

        /// <summary>
        /// The secondary backpack IP
        /// </summary>
        internal IPAddress SecondaryBackpackIP;

        /// <summary>
        /// The secondary living IP
        /// </summary>
        internal IPAddress SecondaryLivingIP;

        /// <summary>
        /// The secondary monitor IP
        /// </summary>
        internal IPAddress SecondaryMonitorIP;

        /// <summary>
        /// The MacroScanner network port configuration
        /// </summary>
        internal NetworkPortConfiguration MacroScannerNetworkPort;

        /// <summary>
        /// The backpack IP
        /// </summary>
        internal IPAddress BackpackIP;

        /// <summary>
        /// The living IP
        /// </summary>
        internal IPAddress LivingIP;

        /// <summary>
        /// The monitor IP
        /// </summary>
        internal IPAddress MonitorIP;

        /// <summary>
        /// Checksum calculated over all cooperation relevant settings
        /// </summary>
        internal uint ConfigurationChecksum;

        #endregion
    }
}
