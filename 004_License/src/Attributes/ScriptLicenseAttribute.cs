/*
 * Marks script code; the set checked comes from the caller's api argument.
 */
namespace License.Attributes
{
    internal class ScriptLicenseAttribute : GenericLicenseAttribute
    {
        public ScriptLicenseAttribute(LicenseOptions licenseOptions) : base(licenseOptions)
        {

        }
    }
}
