namespace SympholightCore.AppConfiguration;

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading;
using CommandLine;
using Torverex.Base.SingleInstance;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Logging;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Providers;
using log4net;

/// <summary>
/// Facade to simplify interacting with otherwise loosely coupled Sympholight components.
/// </summary>
public sealed class SympholightInstance : IDisposable
{
    private readonly ISingleInstanceControl singleInstanceControl;
    private readonly ILogConfiguration logConfiguration;
    private readonly string configurationPath;
    private ILog? logger;
    private ILog? updatesLogger;
    private bool showHelp;

    /// <summary>
    /// Max amount of log entries per logging subsystem instance.
    /// </summary>
    public static int MaxLogEntry;
    /// <summary>
    /// gets the <see cref="IPathHelper"/> instance.
    /// </summary>
    public IPathHelper PathHelper { get; }

    /// <summary>
    /// Gets or sets the <see cref="ISympholightFrontend"/> instance.
    /// </summary>
    public ISympholightFrontend? Frontend { get; set; }

    /// <summary>
    /// Gets the <see cref="ISympholightConfigurationInternal"/> instance.
    /// </summary>
    public ISympholightConfigurationInternal Configuration { get; }

    /// <summary>
    /// Gets the <see cref="ModelLifetimeManager"/> instance.
    /// </summary>
    public ModelLifetimeManager Models { get; }

    /// <summary>
    /// Gets the <see cref="CoreLifetimeManager"/> instance.
    /// </summary>
    public CoreLifetimeManager Core { get; }

    /// <summary>
    /// Gets the <see cref="ILogAccessProvider"/> instance.
    /// </summary>
    public ILogAccessProvider LogAccessProvider { get; }

    /// <summary>
    /// Gets the <see cref="ILogAccessProviderInternal"/> instance.
    /// </summary>
    public ILogAccessProviderInternal LogAccessProviderInternal { get; }

    private string[] CommandLineArgs { get; }

    /// <summary>
    /// Gets the <see cref="SympholightHardwareBase"/> of the running instance.
    /// </summary>
    internal SympholightHardwareBase HardwareBase { get; }

    [SuppressMessage("Usage", "ECSPSE014:SonarQube check", Justification = "Not an xml usage")]
    public SympholightInstance(
        string[] commandLineArgs,
        ILogConfiguration logConfiguration,
        ISympholightConfigurationInternal configuration,
        IPlatformInformation platformInformation,
        IPathHelper pathHelper,
        ISingleInstanceControl singleInstanceControl,
        ModelLifetimeManager modelLifetimeManager,
        CoreLifetimeManager coreLifetimeManager,
        ISympholightFrontend sympholightFrontend)
    {
        commandLineArgs ??= [];
        if (platformInformation is null)
        {
            throw new ArgumentNullException(nameof(platformInformation));
        }

        if (configuration is null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        if (modelLifetimeManager is null)
        {
            throw new ArgumentNullException(nameof(modelLifetimeManager));
        }

        if (logConfiguration is null)
        {
            throw new ArgumentNullException(nameof(logConfiguration));
        }

        if (coreLifetimeManager is null)
        {
            throw new ArgumentNullException(nameof(coreLifetimeManager));
        }

        this.PathHelper = pathHelper;
        this.CommandLineArgs = commandLineArgs;
        this.HardwareBase = platformInformation.HardwareBase;
        this.Configuration = configuration;
        this.Models = modelLifetimeManager;
        this.Core = coreLifetimeManager;
        this.singleInstanceControl = singleInstanceControl;
        this.logConfiguration = logConfiguration;
        this.configurationPath = platformInformation.ConfigurationPath;
        this.LogAccessProvider = this.logConfiguration.LogAccessProvider;
        this.LogAccessProviderInternal = this.logConfiguration.LogAccessProviderInternal;

        // run the Core-independent reality checks
        this.PathHelper.UpdateSettingsFile("Global-Shutdown.xml");
        this.Frontend = sympholightFrontend;

        // startup command-line options
        if (!Parser.Default.ParseArguments(this.CommandLineArgs, Core.CommandLineOptions))
        {
            this.showHelp = Core.CommandLineOptions.LastParserState?.Errors.Count > 0;
        }

        // add frontend logging subsystem
        this.Frontend.AppendLogFrontend(
            Core.CommandLineOptions.Silent,
            logConfiguration.LoggerHierarchy,
            logConfiguration.NotifierHierarchy);
        this.logger = LogManager.GetLogger(nameof(SympholightInstance), "Startup");
        this.updatesLogger = LogManager.GetLogger("Updates", "Startup");
    }

    public void Dispose()
    {
        this.Core?.Dispose();
    }

    public bool CheckForUpdate()
    {
        return this.Frontend is not null && this.Frontend.CheckForUpdates(out _, out _, out _);
    }

    public bool CheckForAndPerformUpdate()
    {
        if (this.Frontend is not null &&
            this.Frontend.CheckForUpdates(out string versionInfo, out string apiUpdateLocation, out string updateUrl) &&
            this.Frontend.PrepareUpdate(versionInfo, apiUpdateLocation, updateUrl))
        {
            this.Frontend.RequestShutdown();
            this.Core.Shutdown();
            this.Frontend.PerformUpdate();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Executes the <see cref="ISympholightFrontend"/> and returns it's result.
    /// </summary>
    /// <returns>The integer result from the <see cref="ISympholightFrontend"/>.</returns>
    public int Run()
    {
        if (this.showHelp)
        {
            return 1;
        }

        // log product header
        var versionInformation = (AssemblyInformationalVersionAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0];
        string debugString = "";
#if DEBUG
        debugString = " +dbg";
#endif
        string is64 = Environment.Is64BitProcess ? "64-Bit, " : "32-Bit, ";

        this.logger.Info(string.Format("Starting... (v{0} ({1}){2}{3})", Assembly.GetExecutingAssembly().GetName().Version, versionInformation.InformationalVersion, is64, debugString));

        // this process must be the only instance on the machine
        if (!this.singleInstanceControl.RegisterInstance(Assembly.GetEntryAssembly()?.ManifestModule.ScopeName, this.CommandLineArgs))
        {
            this.logger.Info(this.CommandLineArgs.Length == 0 ?
                "Exiting: Another instance is already running and the command line doesn't cause the window to be re-activated." :
                "Sent command line arguments to already running process.");
            return 0;
        }

        this.Frontend.VisualizeInitialization();

        // make sure the filesystem is OK
        try
        {
            // add write access to user config paths if running without elevated rights
            if (!Directory.Exists(this.Configuration.UserStorageDirectory))
            {
                Directory.CreateDirectory(this.Configuration.UserStorageDirectory);
            }

            // detect write access
            string file = Path.Combine(this.Configuration.UserStorageDirectory, Path.GetRandomFileName());
            using (var fs = File.Create(file, 1, FileOptions.DeleteOnClose)) { }

            // also create show file sub directory if necessary
            string showsDir = Path.Combine(this.Configuration.UserStorageDirectory, "Shows");
            if (!Directory.Exists(showsDir))
            {
                Directory.CreateDirectory(showsDir);
            }

            this.logger.Info("Using " + this.Configuration.UserStorageDirectory + " as user configuration directory.");
        }
        catch (Exception ex)
        {
            string alternativeSettingsPath = Path.Combine(this.PathHelper.DataRootDirectory, "UserSettings");
            this.logger.Error("Access to user settings directory denied: " + ex.Message);

            try
            {
                if (!Directory.Exists(alternativeSettingsPath))
                {
                    Directory.CreateDirectory(alternativeSettingsPath);
                }

                // detect write access
                string file = Path.Combine(alternativeSettingsPath, Path.GetRandomFileName());
                using (var fs = File.Create(file, 1, FileOptions.DeleteOnClose)) { }

                // also create show file sub directory if necessary
                string showsDir = Path.Combine(alternativeSettingsPath, "Shows");
                if (!Directory.Exists(showsDir))
                {
                    Directory.CreateDirectory(showsDir);
                }

                this.Configuration.UserStorageDirectory = alternativeSettingsPath;
                this.logger.Info("Falling back to " + alternativeSettingsPath + " as user configuration directory.");
            }
            catch (Exception ex2)
            {
                this.logger.Fatal("Access to user settings directory denied: " + ex2.Message);
            }
        }

        if (Directory.Exists(this.PathHelper.CommonRootDirectory))
        {
            this.logger.Info("Using " + this.PathHelper.CommonRootDirectory + " as common configuration directory with read-only access.");
        }
        else
        {
            this.logger.Warn("No common configuration directory found at path " + this.PathHelper.CommonRootDirectory + ".");
        }

        try
        {
            if (!Directory.Exists(this.PathHelper.SettingsRootDirectory))
            {
                Directory.CreateDirectory(this.PathHelper.SettingsRootDirectory);
            }

            this.logger.Info("Using " + this.PathHelper.SettingsRootDirectory + " as machine configuration directory with read-write access.");
        }
        catch (Exception)
        {
            this.logger.Warn("Access denied to " + this.PathHelper.SettingsRootDirectory + " (machine configuration directory).");
        }

        try
        {
            if (!Directory.Exists(this.PathHelper.DataRootDirectory))
            {
                Directory.CreateDirectory(this.PathHelper.DataRootDirectory);
            }

            this.logger.Info("Using " + this.PathHelper.DataRootDirectory + " as data directory with read-write access.");
        }
        catch (Exception)
        {
            this.logger.Warn("Access denied to " + this.PathHelper.DataRootDirectory + " (data directory).");
        }

        try
        {
            // create a dummy device settings folder, if not existent yet
            var fwFilePath = this.Core.PathHelper.GetPath(RootPathKind.Machine, VersionedPath.Settings);
            if (!Directory.Exists(fwFilePath))
            {
                Directory.CreateDirectory(fwFilePath);
            }
        }
        catch (Exception)
        {
            this.logger.Warn("Access to firmware path denied.");
        }

        // initialize Core
        this.Frontend.PrepareInitialize();

        if (!this.Core.Initialize())
        {
            this.logger.Fatal("Failed to initialize Sympholight Core");
            this.Core.Shutdown();
            return 1;
        }

        // process pre-start info from frontend
        var runtimeControlResult = this.Core.HandleRuntimeControl(
            out var returnValue);

        if (runtimeControlResult == RuntimeControlResult.StopInstance)
        {
            // shutdown
            this.Core.Shutdown();
            return returnValue;
        }

        // initialize frontend
        if (!this.Frontend.Initialize())
        {
            this.logger.Fatal("Failed to initialize Sympholight Frontend");
            this.Core.Shutdown();
            return 1;
        }

        // check for plugins
        if (runtimeControlResult == RuntimeControlResult.CallFrontend)
        {
            this.Core.HandleFrontendReaction(this.Frontend);
        }

        // project recent?
        if (this.Configuration.IsAutoRestoreProjectEnabled && !this.HardwareBase.HasFlag(SympholightHardwareBase.HeadlessServerFrontend))
        {
            if (!this.Configuration.IsBackupEnabled || this.Configuration.IsBackupMaster)
            {
                this.Core.SynchronizationTarget.ExecuteSynchronized(this.LoadProjectRecent);
            }
            else
            {
                this.logger.Error("Startup project restore on backup slave running in master-slave mode denied.");
            }
        }

        // check for updates
        var updateThread = new Thread(this.CheckForUpdates)
        {
            Name = "Update Notifier",
            IsBackground = true,
        };
        updateThread.Start();

        // start frontend
        returnValue = this.Frontend.RunFrontend();

        // shutdown frontend
        this.Frontend.Deinitialize();

        // shutdown
        this.Core.Shutdown();
        updateThread.Join();

        // destroy all ui parts and elements that reference core functionality
        this.Frontend = null;

        // write configuration
        try
        {
            // write configuration, here, because on auto update the application may exit from other places
            // this will cause settings loss on update, which is not ideal
            using var st = new FileInfo(this.configurationPath).Open(FileMode.Create, FileAccess.Write, FileShare.Read);
            this.Configuration.SaveToXml(st);
        }
        catch (Exception)
        {
            this.logger.Warn("No write access to configuration file. Ignoring request to store settings.");
        }

        this.logger.Info($"Terminated normally (SympholightCore v{Assembly.GetExecutingAssembly().GetName().Version} {(IntPtr.Size >= 8 ? "x64" : "x86")} @ {{utc-datetime}})");

        // terminated
        return returnValue;
    }

    private void CheckForUpdates()
    {
        if (this.Frontend is not null && this.Frontend.CheckForUpdates(out var versionInfo, out var apiUpdateLocation, out var updateUrl))
        {
            this.Core.SynchronizationTarget?.ExecuteSynchronized(
                () =>
                {
                    if (this.Frontend.PrepareUpdate(versionInfo, apiUpdateLocation, updateUrl))
                    {
                        // --> It worked ...
                        // relaunch
                        this.logger?.Info("Automatic update enabled, will restart automatically.");
                        this.Frontend.RequestShutdown();
                        this.Core.Shutdown();
                        this.Frontend.PerformUpdate();
                    }
                    else
                    {
                        // --> Update aborted
                        this.logger?.Info("Skipping automatic update, prepare update failed. Application restart is pending.");
                    }
                });
        }
    }

    private void LoadProjectRecent()
    {
        try
        {
            if (!Directory.Exists(this.Core.ShowFileManager.AutoSaveDirectory) && this.Core.ShowFileManager.AutoSaveDirectory.StartsWith(this.PathHelper.GetPath(RootPathKind.Data, VersionedPath.Settings), StringComparison.OrdinalIgnoreCase))
            {
                // attempt to restore any show from pre-5.2 releases
                var oldDirs = this.PathHelper.GetAllVersionedPaths(RootPathKind.Data, "UserSettings");
                Directory.CreateDirectory(this.Core.ShowFileManager.AutoSaveDirectory);
                for (int i = oldDirs.Length - 1; i >= 0; i--)
                {
                    if (Directory.Exists(oldDirs[i]))
                    {
                        var candidates = new DirectoryInfo(oldDirs[i]).GetFiles("Current.show.compact", SearchOption.TopDirectoryOnly);
                        foreach (var candidate in candidates)
                        {
                            candidate.CopyTo(Path.Combine(this.Core.ShowFileManager.AutoSaveDirectory, candidate.Name), true);
                        }

                        candidates = new DirectoryInfo(oldDirs[i]).GetFiles("Current.show", SearchOption.TopDirectoryOnly);
                        foreach (var candidate in candidates)
                        {
                            candidate.CopyTo(Path.Combine(this.Core.ShowFileManager.AutoSaveDirectory, candidate.Name), true);
                        }

                        break;
                    }
                }
            }

            var showsDirectory = new DirectoryInfo(this.Core.ShowFileManager.AutoSaveDirectory);
            if (showsDirectory.Exists)
            {
                // restore any project
                var candidates = showsDirectory.GetFiles("Current.show.compact", SearchOption.TopDirectoryOnly);
                if (candidates.Length > 0)
                {
                    this.Core.ShowFileManager.LoadFromFile(candidates[0].FullName);
                }
                else
                {
                    candidates = showsDirectory.GetFiles("Current.show", SearchOption.TopDirectoryOnly);
                    if (candidates.Length == 0)
                    {
                        // the auto-save copy the show file manager keeps of the open show: "<show name>.smsa"
                        candidates = showsDirectory.GetFiles("*.smsa", SearchOption.TopDirectoryOnly);
                    }

                    if (candidates.Length > 0)
                    {
                        this.Core.ShowFileManager.LoadFromFile(candidates[0].FullName);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            this.logger.Warn("Could not restore recent project: " + exception.Message, exception);
        }
    }
}
