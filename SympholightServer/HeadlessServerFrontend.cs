using System;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using SympholightCore.AppConfiguration;
using Torverex.Base;

namespace SympholightServer
{
    /// <summary>
    /// The frontend of a server without a screen: it logs to the console, starts the engine,
    /// loads the project named on the command line (else, with auto restore on, the one saved
    /// last), and runs until Ctrl+C or the end of the standard input.
    /// </summary>
    public sealed class HeadlessServerFrontend : ISympholightFrontend
    {
        private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);
        private ILog log;

        public SympholightInstance Backend => IoC.Get<SympholightInstance>();

        private ILog Log => this.log ?? (this.log = LogManager.GetLogger("Sympholight.Initialization", "Initialization"));

        public void VisualizeInitialization()
        {
            Log.Info("Initializing...");
        }

        /// <summary>
        /// A server does not update itself.
        /// </summary>
        public bool CheckForUpdates(out string currentVersion, out string newVersion, out string installerPath)
        {
            currentVersion = null;
            newVersion = null;
            installerPath = null;
            return false;
        }

        public bool PrepareUpdate(string currentVersion, string newVersion, string installerPath)
        {
            return false;
        }

        public bool PerformUpdate()
        {
            return false;
        }

        /// <summary>
        /// With nobody to ask, a media library that failed to load is reset.
        /// </summary>
        public bool Initialize()
        {
            if (Backend.Core.MediaManager.LibraryLoadError)
            {
                Log.Warn("Couldn't load the media library at \"" + Backend.Core.MediaManager.LibraryRootPath + "\"; it is reset.");
                Backend.Core.MediaManager.ResetLibrary();
            }

            return true;
        }

        public void PrepareInitialize()
        {
            var options = Backend.Core.CommandLineOptions;
            if (!options.Silent && string.IsNullOrEmpty(options.CreateScriptingAssembly))
            {
                Log.Info("Importing device captures...");
                var importResult = LibraryMerger.ImportLasLibrary(Backend.PathHelper);
                if (importResult != LibraryMerger.ExitCode.Ok)
                {
                    Log.Warn("Device captures not imported: " + importResult);
                }
            }
        }

        /// <summary>
        /// Everything logged goes to the console; in silent mode only warnings and worse.
        /// </summary>
        public void AppendLogFrontend(bool silent, Hierarchy loggerHierarchy, Hierarchy notifierHierarchy)
        {
            var console = new ConsoleAppender
            {
                Name = "Console",
                Threshold = silent ? Level.Warn : Level.Info,
                Layout = new PatternLayout("%date{HH:mm:ss} %-5level [%logger] %message%newline%exception"),
            };
            console.ActivateOptions();
            loggerHierarchy.Root.AddAppender(console);
            loggerHierarchy.RaiseConfigurationChanged(EventArgs.Empty);
        }

        public int RunFrontend()
        {
            Console.CancelKeyPress += OnCancelKeyPress;
            new Thread(WaitForEndOfInput) { IsBackground = true, Name = "Standard input" }.Start();
            new Thread(WaitForInterrupt) { IsBackground = true, Name = "Interrupt" }.Start();

            Backend.Core.Engine.Start();
            LoadProject();
            Log.Info("Running; Ctrl+C or the end of the input stops the server.");

            this.stopRequested.WaitOne();
            Console.CancelKeyPress -= OnCancelKeyPress;
            Log.Info("Stopping...");
            return 0;
        }

        public bool RequestShutdown()
        {
            this.stopRequested.Set();
            return true;
        }

        public void Deinitialize()
        {
        }

        private void LoadProject()
        {
            var core = Backend.Core;
            var configuration = Backend.Configuration;
            string projectFile = core.CommandLineOptions.Items?.FirstOrDefault();
            if (string.IsNullOrEmpty(projectFile) && configuration.IsAutoRestoreProjectEnabled && (!configuration.IsBackupEnabled || configuration.IsBackupMaster))
            {
                // the copies of older versions first, then the auto-save copy the show file
                // manager keeps of the open show ("<show name>.smsa")
                string autoSaveDirectory = core.ShowFileManager.AutoSaveDirectory;
                projectFile = new[] { "Current.show.compact", "Current.show" }
                    .Select(name => Path.Combine(autoSaveDirectory, name))
                    .Concat(Directory.Exists(autoSaveDirectory) ? Directory.GetFiles(autoSaveDirectory, "*.smsa") : new string[0])
                    .FirstOrDefault(File.Exists);
            }

            if (!string.IsNullOrEmpty(projectFile))
            {
                Log.Info("Loading project " + projectFile);
                try
                {
                    core.SynchronizationTarget.ExecuteSynchronized(() => core.ShowFileManager.LoadFromFile(projectFile));
                }
                catch (Exception exception)
                {
                    // The server keeps running without the project, as the authoring tool does.
                    Log.Error("Could not load project " + projectFile + ": " + exception.Message, exception);
                }
            }
        }

        private void OnCancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            e.Cancel = true;
            RequestShutdown();
        }

        /// <summary>
        /// Under Mono, Ctrl+C reaches CancelKeyPress only when the input is a terminal; Mono's
        /// own signal handle (Mono.Posix, loaded where present) catches it in any case.
        /// </summary>
        private void WaitForInterrupt()
        {
            const string monoPosix = ", Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
            Type signalType = Type.GetType("Mono.Unix.UnixSignal" + monoPosix);
            Type signumType = Type.GetType("Mono.Unix.Native.Signum" + monoPosix);
            if (signalType == null || signumType == null)
            {
                return;
            }

            // Its handle is only polled (Mono's signal handles don't join WaitAny); released when
            // the server stops, so the signal goes back to its default.
            using (var interrupt = (WaitHandle)Activator.CreateInstance(signalType, Enum.Parse(signumType, "SIGINT")))
            {
                while (!this.stopRequested.WaitOne(0))
                {
                    if (interrupt.WaitOne(250))
                    {
                        RequestShutdown();
                    }
                }
            }
        }

        private void WaitForEndOfInput()
        {
            while (Console.In.ReadLine() != null)
            {
            }

            RequestShutdown();
        }
    }
}
