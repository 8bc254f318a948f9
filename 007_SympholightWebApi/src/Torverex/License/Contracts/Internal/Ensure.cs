namespace Torverex.License.Contracts.Internal
{
    using System;

    /// <summary>
    /// Marks a controller of the web API as needing a licence option. The
    /// <see cref="SympholightWebApi.Extensions.LicenseValidator"/> refuses its requests while the
    /// licence lacks that option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class Ensure : Attribute
    {
        public Ensure(LicenseOptions licenseOptions)
        {
            this.LicenseOptions = licenseOptions;
        }

        public LicenseOptions LicenseOptions { get; }
    }
}
