using System;
using System.IO;
using Autofac;
using log4net;
using SympholightCore.AppConfiguration;
using Torverex.Base;
using Torverex.Contracts.Internal;

namespace SympholightServer
{
    /// <summary>
    /// Starts the core without a screen, as the authoring tool's Main does: container, paths,
    /// logs, platform, configuration, instance id, then the instance runs until stopped.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The name under which the start resolves the platform information.
        /// </summary>
        public const string PlatformInformationName = "{55DE4992-DDFC-4302-9F60-037E38A6A80B}";

        public const string ProductName = "Sympholight";

        public static int Main(string[] args)
        {
            SympholightInitialization.Initialize();
            // This needs to be the first usage of Log.
            ILifetimeScope ioc = IoC.BootstrapApplication();
            string localApp;
            string roamingApp;
            string commonApp;
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                localApp = Path.Combine("~/.config/", ProductName);
                roamingApp = "";
                commonApp = "";
            }
            else
            {
                localApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductName);
                roamingApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductName);
                commonApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductName);
            }

            IPathHelper pathHelper = ioc.Resolve<IPathHelper>(new NamedParameter("LocalAppRoot", localApp), new NamedParameter("RoamingAppRoot", roamingApp), new NamedParameter("CommonAppRoot", commonApp));
            string logDirectory = pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "Logs\\");
            Directory.CreateDirectory(logDirectory);

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                LogManager.GetLogger("Sympholight.Initialization", "Initialization").Fatal("An unhandled exception occured! Sympholight is shutting down.", e.ExceptionObject as Exception);
            ioc.ResolveNamed<IPlatformInformation>(PlatformInformationName, new NamedParameter("userDocumentsLogs", logDirectory));

            ISympholightConfigurationInternal configuration = ioc.Resolve<ISympholightConfigurationBuilder>().Build();
            configuration.InstanceId = CoreLifetimeManager.GetInstanceId(pathHelper);

            var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", args));
            if (string.IsNullOrEmpty(configuration.Password))
            {
                configuration.Password = Convert.ToBase64String(ioc.Resolve<IUserAuthorization>().GeneratePasswordHash());
            }

            var result = backend.Run();
            backend.Dispose();
            IoC.Dispose();
            return result;
        }
    }
}
