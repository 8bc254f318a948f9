/*
 * Abstract base for license attributes on a class or method; holds the one option that
 * LicenseManager.CheckMethodLicense tests through HasLicense.
 */
using System;

namespace License.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    internal abstract class GenericLicenseAttribute : Attribute
    {
        public LicenseOptions LicenseOptions { get; }

        protected GenericLicenseAttribute(LicenseOptions licenseOptions)
        {
            LicenseOptions = licenseOptions;
        }
    }
}
