using System;
using System.IO;
using System.Linq;
using Autofac;
using License;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightServer;
using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Contracts.Internal;
using Xunit;

namespace Sympholight.Tests.Start
{
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class StartTests
    {
        /// <summary>
        /// The start as the headless server does it, through the real container, with the
        /// program's roots in a temp folder and the web servers off; the frontend is
        /// asked to stop before it runs, so Run starts everything and shuts it down again.
        /// </summary>
        [Fact]
        public void StartsRunsAndShutsDownBehindTheLicenceCheck()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightStart" + Guid.NewGuid().ToString("N"));
            SympholightInitialization.Initialize();
            // the headless server's module is found by the bootstrap with the core's modules
            Assert.NotNull(typeof(HeadlessServerModule));
            ILifetimeScope ioc = IoC.BootstrapApplication();
            try
            {
                var pathHelper = ioc.Resolve<IPathHelper>(new NamedParameter("LocalAppRoot", root), new NamedParameter("RoamingAppRoot", ""), new NamedParameter("CommonAppRoot", ""));
                string logs = pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "Logs");
                Directory.CreateDirectory(logs);
                var platform = ioc.ResolveNamed<IPlatformInformation>(Program.PlatformInformationName, new NamedParameter("userDocumentsLogs", logs));
                Assert.True(platform.HardwareBase.HasFlag(SympholightHardwareBase.HeadlessServerFrontend));

                var configuration = ioc.Resolve<ISympholightConfigurationBuilder>().Build();
                configuration.InstanceId = CoreLifetimeManager.GetInstanceId(pathHelper);
                // the web servers listen on fixed ports (the REST API on 5000); they stay off here
                configuration.IsWebserverEnabled = false;

                var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", new string[0]));
                ioc.Resolve<ISympholightFrontend>().RequestShutdown();

                Assert.Equal(0, backend.Run());

                var log = backend.LogAccessProvider.GetEvents().Select(e => e.Message).ToList();
                Assert.Contains("CoreLifetimeManager initialized", log);
                // no dongle: no licence level, and the web API is refused
                Assert.Equal(LicenseLevel.None, ioc.Resolve<IProtectionService>().LicenseLevel);
                Assert.False(ioc.Resolve<global::License.Contracts.ILicenseManager>().HasLicense(LicenseApi.Rest, LicenseOptions.Basics));
                // the configuration is saved where the next start reads it
                Assert.True(File.Exists(platform.ConfigurationPath));
                backend.Dispose();
            }
            finally
            {
                IoC.Dispose();
                Directory.Delete(root, true);
            }
        }
    }
}
