namespace Torverex.License.Contracts.Internal
{
    /// <summary>
    /// The interfaces whose licence <see cref="ILicenseManager"/> checks; the same values as
    /// <see cref="global::License.LicenseApi"/>, under the web API's names.
    /// </summary>
    public enum LicenseApi
    {
        WebApi = global::License.LicenseApi.Rest
    }
}
