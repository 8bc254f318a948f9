namespace Torverex.License.Contracts.Internal
{
    /// <summary>
    /// The licence check of <see cref="global::License.Contracts.ILicenseManager"/>, asked with
    /// the web API's names.
    /// </summary>
    public interface ILicenseManager : global::License.Contracts.ILicenseManager
    {
        /// <summary>
        /// True iff the licence grants the option to the interface.
        /// </summary>
        bool HasLicense(LicenseApi api, LicenseOptions option);
    }
}
