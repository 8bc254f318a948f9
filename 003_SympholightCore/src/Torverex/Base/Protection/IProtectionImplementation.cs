namespace Torverex.Base.Protection
{
    /// <summary>
    /// One way of reading the licence of this installation (a dongle, for instance).
    /// </summary>
    public interface IProtectionImplementation
    {
        LicenseLevel GetCurrentLicenseLevel();

        bool IsDongleCheckActive();

        bool ShouldCheckRegularly(out int suggestedInterval);
    }
}
