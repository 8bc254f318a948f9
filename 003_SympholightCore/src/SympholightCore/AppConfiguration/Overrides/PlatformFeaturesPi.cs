using System;
using System.IO;
using System.Linq;

namespace SympholightCore.AppConfiguration.Overrides
{
    /// <summary>
    /// The platform features of a Linux machine: as <see cref="PlatformFeatures"/>, and the
    /// memory as /proc/meminfo tells it (in kB).
    /// </summary>
    public class PlatformFeaturesPi : PlatformFeatures
    {
        public override bool CanGetMemoryTotal => File.Exists(MemInfo);

        public override bool CanGetMemoryFree => File.Exists(MemInfo);

        private const string MemInfo = "/proc/meminfo";

        public override uint GetTotalMemory()
        {
            return ReadMemInfo("MemTotal:");
        }

        public override uint GetFreeMemory()
        {
            return ReadMemInfo("MemAvailable:");
        }

        private static uint ReadMemInfo(string key)
        {
            var line = File.ReadLines(MemInfo).FirstOrDefault(l => l.StartsWith(key, StringComparison.Ordinal));
            return line == null ? 0 : uint.Parse(line.Substring(key.Length).Trim().Split(' ')[0]);
        }
    }
}
