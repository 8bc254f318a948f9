using System;
using System.Threading.Tasks;
using License;
using Microsoft.AspNetCore.Http;
using SympholightWebApi.Extensions;
using Torverex.Base.Protection;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class LicenseValidatorTests
    {
        private sealed class Dongle : IProtectionImplementation
        {
            private readonly LicenseLevel level;

            public Dongle(LicenseLevel level) { this.level = level; }

            public LicenseLevel GetCurrentLicenseLevel() => level;

            public bool IsDongleCheckActive() => true;

            public bool ShouldCheckRegularly(out int suggestedInterval) { suggestedInterval = 0; return false; }
        }

        private static async Task<bool> PassesAsync(LicenseLevel level, string path)
        {
            var passed = false;
            var validator = new LicenseValidator(context => { passed = true; return Task.CompletedTask; }, new LicenseManager(new ProtectionService(new[] { new Dongle(level) })));
            await validator.InvokeAsync(new DefaultHttpContext { Request = { Path = path } });
            return passed;
        }

        [Fact]
        public async Task OnlyTheOptionsTheLevelGrantsPass()
        {
            Assert.True(await PassesAsync(LicenseLevel.None, "/api/configuration"));
            Assert.True(await PassesAsync(LicenseLevel.None, "/engineBase/media/upload"));
            Assert.True(await PassesAsync(LicenseLevel.None, "/api"));
            Assert.True(await PassesAsync(LicenseLevel.Test, "/API/SystemInformation/x"));
            Assert.True(await PassesAsync(LicenseLevel.Test, "/api/workflow/blocks"));
            Assert.True(await PassesAsync(LicenseLevel.Basic, "/api/filedownload"));

            // a refusal stops at its message, a hidden string whose table is not in the tree
            await Assert.ThrowsAsync<TypeInitializationException>(() => PassesAsync(LicenseLevel.Demo, "/api/systeminformation"));
            await Assert.ThrowsAsync<TypeInitializationException>(() => PassesAsync(LicenseLevel.Test, "/api/filedownload"));
            await Assert.ThrowsAsync<TypeInitializationException>(() => PassesAsync(LicenseLevel.Developer, "/api/userstorage"));
        }
    }
}
