using System;
using License;
using License.Attributes;
using Torverex.Base.Protection;
using Torverex.Base.Utils;
using Xunit;

namespace Sympholight.Tests.License
{
    public class LicenseManagerTests
    {
        private sealed class FixedLevel : IProtectionService
        {
            public FixedLevel(LicenseLevel level) { LicenseLevel = level; }
            public LicenseLevel LicenseLevel { get; private set; }
            public event EventHandler<ValueChangedEventArgs<LicenseLevel>> CurrentLicenseLevelChanged;
            public void Change(LicenseLevel level)
            {
                var old = LicenseLevel;
                LicenseLevel = level;
                CurrentLicenseLevelChanged?.Invoke(this, new ValueChangedEventArgs<LicenseLevel>(old, level));
            }
        }

        [Fact]
        public void RestAndScriptOptionsFollowTheLicenceLevel()
        {
            var protection = new FixedLevel(LicenseLevel.Demo);
            using (var manager = new LicenseManager(protection))
            {
                // below Test REST gets nothing, scripting its basic five
                Assert.False(manager.HasLicense(LicenseApi.Rest, LicenseOptions.Basics));
                Assert.True(manager.HasLicense(LicenseApi.Script, LicenseOptions.Dmx));
                Assert.False(manager.HasLicense(LicenseApi.Script, LicenseOptions.ContentManagement));

                protection.Change(LicenseLevel.Test);
                Assert.True(manager.HasLicense(LicenseApi.Rest, LicenseOptions.SequenceControl));
                Assert.False(manager.HasLicense(LicenseApi.Rest, LicenseOptions.ContentManagement));

                protection.Change(LicenseLevel.Basic);
                Assert.True(manager.HasLicense(LicenseApi.Rest, LicenseOptions.ContentManagement));

                protection.Change(LicenseLevel.Developer);
                Assert.True(manager.HasLicense(LicenseApi.Script, LicenseOptions.DevelopersOnly));
                Assert.False(manager.HasLicense(LicenseApi.Rest, LicenseOptions.DevelopersOnly));
                Assert.False(manager.HasLicense(LicenseApi.None, LicenseOptions.Basics));
            }
        }

        [RestLicense(LicenseOptions.ContentManagement)]
        private static void ContentManagementCall() { }

        [Fact]
        public void CheckMethodLicenseRefusesAnAttributedMethodBelowItsLevel()
        {
            var method = typeof(LicenseManagerTests).GetMethod(nameof(ContentManagementCall), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            using (var manager = new LicenseManager(new FixedLevel(LicenseLevel.Test)))
            {
                Assert.Throws<AccessViolationException>(() => manager.CheckMethodLicense(LicenseApi.Rest, method));
                Assert.Throws<ArgumentNullException>(() => manager.CheckMethodLicense(LicenseApi.Rest, null));
            }

            using (var manager = new LicenseManager(new FixedLevel(LicenseLevel.Basic)))
            {
                manager.CheckMethodLicense(LicenseApi.Rest, method);
            }
        }
    }
}
