using System;
using System.IO;
using SympholightCore.AppConfiguration;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Start
{
    public class ConfigurationTests
    {
        private sealed class Platform : IPlatformInformation
        {
            public SympholightHardwareBase HardwareBase { get; set; }
            public string LogDirectory { get; set; }
            public string ConfigurationPath => null;
        }

        /// <summary>
        /// The configuration saved on shutdown is what the next start builds; a damaged file
        /// gives the defaults.
        /// </summary>
        [Fact]
        public void TheSavedConfigurationIsReadAtTheNextStart()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightConfiguration" + Guid.NewGuid().ToString("N"));
            try
            {
                var pathHelper = new PathHelper(root, "", "");
                var platform = new Platform { HardwareBase = SympholightHardwareBase.PC, LogDirectory = Path.Combine(root, "Logs") };

                var first = new SympholightConfigurationBuilder(pathHelper, new SympholightConfiguration(), platform).Build();
                // first start on a PC: its defaults, and the user data below the app root
                Assert.Equal(80, first.WebserverPort);
                Assert.Equal("EmulatorCore", first.Name);
                Assert.Equal(pathHelper.GetPath(RootPathKind.App, VersionedPath.LocalUser, "UserData"), first.UserStorageDirectory);
                first.Name = "Stage left";
                first.WebserverPort = 8090;
                first.DisabledEnetIpAddresses.Add("10.1.2.3");
                Assert.Null(first.SaveToFile(pathHelper));

                var next = new SympholightConfigurationBuilder(pathHelper, new SympholightConfiguration(), platform).Build();
                Assert.Equal("Stage left", next.Name);
                Assert.Equal(8090, next.WebserverPort);
                Assert.Equal(new[] { "10.1.2.3" }, next.DisabledEnetIpAddresses);

                File.WriteAllText(pathHelper.GetPath(RootPathKind.Document, VersionedPath.LocalUser, Strings.Settings.File), "<damaged");
                var damaged = new SympholightConfigurationBuilder(pathHelper, new SympholightConfiguration(), platform).Build();
                Assert.Equal("Name", damaged.Name);
                Assert.Equal(8081, damaged.WebserverPort);
            }
            finally
            {
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
