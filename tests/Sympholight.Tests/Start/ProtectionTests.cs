using License;
using SympholightCore.A_.B_;
using Torverex.Base.Protection;
using Xunit;

namespace Sympholight.Tests.Start
{
    public class ProtectionTests
    {
        /// <summary>
        /// The dongle protection on a machine without a dongle: no licence level, no regular
        /// checks, no dongle id or information for the licence pages, and the licence manager on
        /// top refuses the web API.
        /// </summary>
        [Fact]
        public void WithoutADongleThereIsNoLicence()
        {
            var hasp = new HaspProtection();
            Assert.Equal(LicenseLevel.None, hasp.GetCurrentLicenseLevel());
            Assert.False(hasp.IsDongleCheckActive());
            Assert.False(hasp.ShouldCheckRegularly(out _));
            IHaspExtendedAccess access = hasp;
            Assert.Null(access.GetDongleId());
            Assert.False(access.GetCurrentInformation(out _, out _, out _, out _, out _, out _, out ulong _));

            var protection = new ProtectionService(new IProtectionImplementation[] { hasp });
            Assert.Equal(LicenseLevel.None, protection.LicenseLevel);
            using (var licenses = new LicenseManager(protection))
            {
                Assert.False(licenses.HasLicense(LicenseApi.Rest, LicenseOptions.Basics));
            }
        }
    }
}
