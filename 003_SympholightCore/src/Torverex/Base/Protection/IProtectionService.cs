using System;
using Torverex.Base.Utils;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// The licence level that protects this installation, and its changes.
    /// </summary>
    public interface IProtectionService
    {
        LicenseLevel LicenseLevel { get; }

        event EventHandler<ValueChangedEventArgs<LicenseLevel>> CurrentLicenseLevelChanged;
    }
}
