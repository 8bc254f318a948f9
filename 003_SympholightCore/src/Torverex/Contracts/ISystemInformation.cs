using System;

namespace Torverex.Contracts
{
    /// <summary>
    /// The state of this installation: its name, hardware, version, engine and resources.
    /// </summary>
    public interface ISystemInformation
    {
        string Name { get; }

        string HardwareDescription { get; }

        string SystemVersion { get; }

        float EngineFps { get; }

        long LatePacketsCount { get; }

        /// <summary>
        /// Null when no reading is available.
        /// </summary>
        double? CpuLoad { get; }

        double? MemoryUsage { get; }

        double? MemoryTotal { get; }

        TimeSpan SystemUpTime { get; }

        int UsedDiskSpace { get; }

        string AvailableDiskSpaceDescription { get; }
    }
}
