/*
 * Exposes a host's system information as a read-only entity that forwards every property to the
 * injected ISystemInformation. Each getter reads the wrapped instance when accessed, so a
 * serialized response holds the values current at serialization time, not those at construction.
 */
using System;
using System.ComponentModel;
using Torverex.Contracts;

namespace SympholightWebApi.Entities
{
    public class SystemInformation : ISystemInformation
    {
        private readonly ISystemInformation _systemInformation;

        public SystemInformation(ISystemInformation systemInformation)
        {
            // Rejecting null here keeps every getter from failing later on a missing source.
            if (systemInformation == null)
            {
                throw new ArgumentNullException(nameof(systemInformation));
            }

            _systemInformation = systemInformation;
        }

        /// <summary>
        /// ReadOnly(true) is component metadata only; with no setter the property cannot be written
        /// anyway.
        /// </summary>
        [ReadOnly(true)]
        public string Name
        {
            get
            {
                return _systemInformation.Name;
            }
        }

        [ReadOnly(true)]
        public string HardwareDescription
        {
            get
            {
                return _systemInformation.HardwareDescription;
            }
        }

        [ReadOnly(true)]
        public string SystemVersion
        {
            get
            {
                return _systemInformation.SystemVersion;
            }
        }

        [ReadOnly(true)]
        public float EngineFps
        {
            get
            {
                return _systemInformation.EngineFps;
            }
        }

        [ReadOnly(true)]
        public long LatePacketsCount
        {
            get
            {
                return _systemInformation.LatePacketsCount;
            }
        }

        /// <summary>
        /// CpuLoad, MemoryUsage and MemoryTotal are nullable, and a null from the source is passed
        /// through unchanged.
        /// </summary>
        [ReadOnly(true)]
        public double? CpuLoad
        {
            get
            {
                return _systemInformation.CpuLoad;
            }
        }

        [ReadOnly(true)]
        public double? MemoryUsage
        {
            get
            {
                return _systemInformation.MemoryUsage;
            }
        }

        [ReadOnly(true)]
        public double? MemoryTotal
        {
            get
            {
                return _systemInformation.MemoryTotal;
            }
        }

        /// <summary>
        /// The uptime is forwarded as a TimeSpan, so its text form in a response depends on the
        /// serializer's TimeSpan format.
        /// </summary>
        [ReadOnly(true)]
        public TimeSpan SystemUpTime
        {
            get
            {
                return _systemInformation.SystemUpTime;
            }
        }

        [ReadOnly(true)]
        public int UsedDiskSpace
        {
            get
            {
                return _systemInformation.UsedDiskSpace;
            }
        }

        [ReadOnly(true)]
        public string AvailableDiskSpaceDescription
        {
            get
            {
                return _systemInformation.AvailableDiskSpaceDescription;
            }
        }
    }
}
