using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torverex.Base.Utils;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// Reads the licence level from the registered protection implementations, again at the
    /// interval they ask for, and tells when it changes. With no implementation the level is None.
    /// </summary>
    internal sealed class ProtectionService : IProtectionService, IDisposable
    {
        private readonly IProtectionImplementation[] implementations;
        private readonly Timer timer;
        private LicenseLevel licenseLevel;

        public ProtectionService(IEnumerable<IProtectionImplementation> implementations)
        {
            this.implementations = implementations.ToArray();
            licenseLevel = ReadLicenseLevel();
            var intervals = new List<int>();
            foreach (var implementation in this.implementations)
            {
                if (implementation.ShouldCheckRegularly(out var interval))
                {
                    intervals.Add(interval);
                }
            }

            if (intervals.Count > 0)
            {
                timer = new Timer(_ => Refresh(), null, intervals.Min(), intervals.Min());
            }
        }

        public event EventHandler<ValueChangedEventArgs<LicenseLevel>> CurrentLicenseLevelChanged;

        public LicenseLevel LicenseLevel => licenseLevel;

        public void Refresh()
        {
            var oldLevel = licenseLevel;
            var newLevel = ReadLicenseLevel();
            if (oldLevel != newLevel)
            {
                licenseLevel = newLevel;
                CurrentLicenseLevelChanged?.Invoke(this, new ValueChangedEventArgs<LicenseLevel>(oldLevel, newLevel));
            }
        }

        public void Dispose()
        {
            timer?.Dispose();
        }

        private LicenseLevel ReadLicenseLevel()
        {
            return implementations.Length == 0 ? LicenseLevel.None : implementations.Max(i => i.GetCurrentLicenseLevel());
        }
    }
}
