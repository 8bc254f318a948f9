using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Logging;
using Torverex.Contracts.Providers;

namespace Torverex.Base.Logging
{
    /// <summary>
    /// Sets up the program's logging: every logger writes into one hierarchy (see
    /// <see cref="SympholightInitialization"/>), into the log file in the platform's log directory
    /// (debug entries only when the configuration asks for them) and into the log access
    /// provider; warnings and worse also go to the notifier hierarchy.
    /// </summary>
    public sealed class LogConfiguration : ILogConfiguration
    {
        public const string NotifierRepositoryName = "Notifier";

        public const string LogFileName = "Sympholight.log";

        private readonly IPlatformInformation platformInformation;
        private readonly ISympholightConfigurationInternal configuration;

        public LogConfiguration(IPlatformInformation platformInformation, ISympholightConfigurationInternal configuration, ILogAccessProvider logAccessProvider, ILogAccessProviderInternal logAccessProviderInternal)
        {
            this.platformInformation = platformInformation;
            this.configuration = configuration;
            LogAccessProvider = logAccessProvider;
            LogAccessProviderInternal = logAccessProviderInternal;
        }

        public Hierarchy LoggerHierarchy { get; private set; }

        public Hierarchy NotifierHierarchy { get; private set; }

        public ILogAccessProvider LogAccessProvider { get; }

        public ILogAccessProviderInternal LogAccessProviderInternal { get; }

        public void Configure()
        {
            SympholightInitialization.Initialize();
            LoggerHierarchy = (Hierarchy)LogManager.GetRepository(Log.SympholightCore);
            NotifierHierarchy = (Hierarchy)(LogManager.GetAllRepositories().FirstOrDefault(r => r.Name == NotifierRepositoryName)
                                            ?? LogManager.CreateRepository(NotifierRepositoryName));
            // a configuration made again (a new container) replaces the earlier one
            LoggerHierarchy.Root.RemoveAllAppenders();
            NotifierHierarchy.Root.RemoveAllAppenders();

            var file = new RollingFileAppender
            {
                Name = "LogFile",
                File = Path.Combine(this.platformInformation.LogDirectory, LogFileName),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Date,
                Threshold = this.configuration.LogDebugToFile ? Level.Debug : Level.Info,
                Layout = new PatternLayout("%date %-5level [%logger] %message%newline%exception"),
            };
            file.ActivateOptions();
            LoggerHierarchy.Root.AddAppender(file);
            if (LogAccessProvider is IAppender appender)
            {
                LoggerHierarchy.Root.AddAppender(appender);
            }

            LoggerHierarchy.Root.AddAppender(new NotifierAppender(NotifierHierarchy) { Threshold = Level.Warn });
            LoggerHierarchy.Root.Level = Level.Debug;
            LoggerHierarchy.Configured = true;
            NotifierHierarchy.Configured = true;
            LoggerHierarchy.RaiseConfigurationChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Passes the events it gets on to the notifier hierarchy.
        /// </summary>
        private sealed class NotifierAppender : AppenderSkeleton
        {
            private readonly Hierarchy notifier;

            public NotifierAppender(Hierarchy notifier)
            {
                this.notifier = notifier;
                Name = nameof(NotifierAppender);
            }

            protected override void Append(LoggingEvent loggingEvent)
            {
                this.notifier.Log(loggingEvent);
            }
        }
    }
}
