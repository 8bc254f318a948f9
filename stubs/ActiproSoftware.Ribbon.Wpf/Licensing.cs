// Compile-only stand-in for Actipro's component licence registration (the ribbon's licence
// manager): registering a licence does nothing. This is the outside library's own licence, not the
// product's licence checks.
namespace ActiproSoftware.Products
{
    /// <summary>The ribbon product.</summary>
    public static class Ribbon
    {
        /// <summary>Registers the licence of the ribbon product.</summary>
        public static class LicenseManager
        {
            public static void Register(string productName, string licenseType, string licensee, string licenseKey)
            {
            }
        }
    }
}
