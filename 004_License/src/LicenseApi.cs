/*
 * Chooses the set HasLicense consults; None grants no option at all.
 */
using JetBrains.Annotations;

namespace License
{
    public enum LicenseApi
    {
        None,
        Rest,
        Script
    }
}
