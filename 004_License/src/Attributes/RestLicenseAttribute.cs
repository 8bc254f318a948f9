/*
 * Marks REST code; the checker reads only its option, not this subtype.
 */
namespace License.Attributes
{
    internal class RestLicenseAttribute : GenericLicenseAttribute
    {
        public RestLicenseAttribute(LicenseOptions licenseOptions) : base(licenseOptions)
        {

        }
    }
}
