namespace Torverex.Base.Protection
{
    /// <summary>
    /// Keeps the licence level another instance shares with this one: at most one source shares
    /// at a time.
    /// </summary>
    public interface ISharedLicensingService
    {
        /// <summary>
        /// The source whose licence is shared now; null when none is.
        /// </summary>
        ISharedLicensingSource GetCurrentSharingSource();

        /// <summary>
        /// Takes the level from the source; false when another source shares already (or the
        /// level is refused). A refresh renews the sharing of the current source.
        /// </summary>
        bool TryShareLicense(ISharedLicensingSource source, LicenseLevel level, bool isRefresh = false);

        void ReleaseShareLicense(ISharedLicensingSource source);
    }
}
