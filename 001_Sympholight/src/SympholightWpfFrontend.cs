/*
 * Hosts the WPF desktop front end and the process entry point. Main prepares the log path and user
 * settings and recovers from a damaged settings file. It then installs crash handlers, builds the
 * configuration and runs the backend, which calls back into a frontend instance for splash,
 * updates, initialization, the WPF message loop and shutdown. The static UserDocumentsLogsRoot and
 * m_backend, both set in Main, are the state shared between the static entry code and the
 * instances. Two helpers support theme switching: a tolerance-based brush comparison and a swap of
 * light and dark resource dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Autofac;
using Autofac.Core;
using Torverex.Base;
using Torverex.Contracts.Internal;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using SympholightCore.AppConfiguration;
using Sympholight.Logging;
using Sympholight.Updates;
using ActiproSoftware.Products;

namespace Sympholight
{
    /// <summary>
    /// The members are called by whoever holds the frontend, so it relies on Main having already
    /// set the static log root and backend.
    /// </summary>
    public sealed class SympholightWpfFrontend : ISympholightFrontend
    {
        
        /// <summary>
        /// Backing field for the Log property. It stays null until first use.
        /// </summary>
        private static ILog log;
        /// <summary>
        /// Set only while RunFrontend's message loop runs, so RequestShutdown and Deinitialize can
        /// tell whether a window exists to clean up.
        /// </summary>
        private MainWindow m_mainWindow = null;
        /// <summary>
        /// Static, so every frontend instance and the static handlers see the one backend resolved
        /// in Main.
        /// </summary>
        private static SympholightInstance m_backend = null;

        /// <summary>
        /// Resolved by CheckUserDocument in Main before the crash handlers are attached, and passed
        /// to the crash window as the place to find logs.
        /// </summary>
        internal static string UserDocumentsLogsRoot;
        /// <summary>
        /// Holds a copy of the static root taken at construction, so a later change to the static
        /// does not affect LogDirectory.
        /// </summary>
        private readonly string userDocumentLogRoot;

        /// <summary>
        /// Backing field for ToastWindowAppender; null until AppendLogFrontend runs.
        /// </summary>
        private ToastEventAppender toastAppender;

        public SympholightWpfFrontend()
        {
            // This snapshot is only meaningful if Main has already filled the static, which it
            // does before resolving the backend.
            userDocumentLogRoot = SympholightWpfFrontend.UserDocumentsLogsRoot;
            BaseCompatibilityPreferences.HandleDispatcherRequestProcessingFailure = BaseCompatibilityPreferences.HandleDispatcherRequestProcessingFailureOptions.Reset;
        }

        public string LogDirectory
        {
            get
            {
                return userDocumentLogRoot;
            }
        }

        public ToastEventAppender ToastWindowAppender
        {
            get
            {
                return toastAppender;
            }
            private set
            {
                toastAppender = value;
            }
        }

        private static ILog Log
        {
            get
            {
                // The logger is created lazily through log4net's repository-and-name overload, so
                // nothing touches logging before Main's bootstrap. The first argument is the
                // repository, the second the logger name.
                return log ?? (log = LogManager.GetLogger("Sympholight.Initialization", "Initialization"));
            }
        }

        public SympholightInstance Backend
        {
            get
            {
               return m_backend;
            }
        }

        public void VisualizeInitialization()
        {
            // The splash instance is assigned before ShowSplash so that Splasher has something to
            // display.
            Splasher.Splash = new SplashScreen();
            Splasher.ShowSplash();
        }

        public bool CheckForUpdates(out string currentVersion, out string newVersion, out string installerPath)
        {
            // Passes straight through to UpdateCheck. The out values it fills are the ones
            // PrepareUpdate expects.
            return UpdateCheck.Check(out currentVersion, out newVersion, out installerPath);
        }

        public bool PrepareUpdate(string currentVersion, string newVersion, string installerPath)
        {
            // Remains null when there is no visible main window, for example during startup, so
            // the update dialog then opens without an owner.
            Window owner = null;
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                owner = Application.Current.MainWindow;
            }

            // ShowDialog blocks until the window closes. A null dialog result, as when the window
            // is closed without a choice, becomes false through GetValueOrDefault.
            return new UpdateWindow(currentVersion, newVersion, installerPath) { Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog().GetValueOrDefault();
        }

        public bool PerformUpdate()
        {
            // Looks for the installer under a fixed name in the user's temp folder.
            string path = Path.Combine(Path.GetTempPath(), "UpdateInstaller.exe");
            if (File.Exists(path))
            {
                // Starts the installer without waiting for it. True only means a process was
                // started, not that the update succeeded.
                System.Diagnostics.Process.Start(path);
                return true;
            }

            return false;
        }

        public bool Initialize()
        {
            // Runs only when the media manager reports a failed library load. Otherwise
            // initialization continues at once.
            if (Backend.Core.MediaManager.LibraryLoadError)
            {
                // No is the default button. Answering No returns false to abort, while Yes resets
                // the library and carries on.
                if (MessageBox.Show("Sympholight couldn't load the media library at\"" + Backend.Core.MediaManager.LibraryRootPath + "\". Ignore and continue?",
                    Properties.Resources.SympholightName, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                {
                    return false;
                }
                else
                {
                    Backend.Core.MediaManager.ResetLibrary();
                }
            }
            return true;
        }

        public void PrepareInitialize()
        {
            var options = Backend.Core.CommandLineOptions;
            // The import is skipped for silent runs and whenever a scripting assembly is requested
            // on the command line.
            if (!options.Silent)
            {
                if (string.IsNullOrEmpty(options.CreateScriptingAssembly))
                {
                    Log.Info("Importing device captures...");
                    var importResult = LibraryMerger.ImportLasLibrary(Backend.PathHelper);
                    // Only the four failure codes are logged. Any other result from
                    // ImportLasLibrary passes without a message.
                    switch (importResult)
                    {
                        case LibraryMerger.ExitCode.NoLASLibrary:
                            Log.Info("No imports possible, because LAS library is not up-to-date.");
                            break;
                        case LibraryMerger.ExitCode.NotAuthorized:
                            Log.Info("No imports possible, because device captures folder is not accessable. Make sure you have permissions to open it.");
                            break;
                        case LibraryMerger.ExitCode.NoCapturesFolder:
                            Log.Warn("No imports possible, because no device captures folder has been found.");
                            break;
                        case LibraryMerger.ExitCode.Error:
                            Log.Error("Import failed due to unspecified error.");
                            break;
                    }
                }
            }
        }

        public void AppendLogFrontend(bool silent, Hierarchy loggerHierarchy, Hierarchy notifierHierarchy)
        {
            // The toast appender goes to the notifier hierarchy. Neither the silent flag nor
            // loggerHierarchy affects what this method does.
            ToastWindowAppender = new ToastEventAppender { Name = "ToastEventAppender" };
            // log4net appenders must be activated after their properties are set and before they
            // receive events.
            ToastWindowAppender.ActivateOptions();
            notifierHierarchy.Root.AddAppender(ToastWindowAppender);
            // The root is set to Debug so events of every level from Debug up reach the toast
            // window.
            notifierHierarchy.Root.Level = log4net.Core.Level.Debug;
            // Raising the change event makes listeners on the hierarchy pick up the added appender
            // and level.
            notifierHierarchy.RaiseConfigurationChanged(EventArgs.Empty);
        }

        public int RunFrontend()
        {
            // With OnMainWindowClose, closing the main window ends app.Run below even if other
            // windows remain open.
            App app = new App { ShutdownMode = ShutdownMode.OnMainWindowClose };
            app.InitializeComponent();

            m_mainWindow = new MainWindow(this);
            app.MainWindow = m_mainWindow;
            // BeginUpdate batches the catalog registrations and the theme choice. The finally
            // block guarantees EndUpdate, so a failed registration does not leave the manager
            // stuck mid-update.
            ActiproSoftware.Windows.Themes.ThemeManager.BeginUpdate();
            try
            {
                ActiproSoftware.Windows.Themes.ThemeCatalogRegistrarBase<ActiproSoftware.Windows.Themes.ThemesOfficeThemeCatalog>.Register();
                ActiproSoftware.Windows.Themes.ThemeCatalogRegistrarBase<ActiproSoftware.Windows.Themes.RibbonThemeCatalog>.Register();
                ActiproSoftware.Windows.Themes.ThemeCatalogRegistrarBase<ActiproSoftware.Windows.Themes.SyntaxEditorThemeCatalog>.Register();
                // Native themes are turned off before the named theme is chosen, so the registered
                // catalogs are used.
                ActiproSoftware.Windows.Themes.ThemeManager.AreNativeThemesEnabled = false;
                ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme = "Callisto (Blue)";
            }
            finally
            {
                ActiproSoftware.Windows.Themes.ThemeManager.EndUpdate();
            }
            // Blocks until the application shuts down and returns its exit code, for example the 1
            // passed by RequestShutdown.
            var result = app.Run(app.MainWindow);
            // Cleared after the loop ends so a later RequestShutdown or Deinitialize does not
            // touch a closed window.
            m_mainWindow = null;
            return result;
        }

        public bool RequestShutdown()
        {
            if (m_mainWindow != null)
            {
                // Cleanup comes before Close so the window's own teardown runs while it is still
                // open.
                m_mainWindow.Cleanup();
                m_mainWindow.Close();
            }
            // Shutdown(1) makes app.Run in RunFrontend return 1. The method always reports
            // success.
            Application.Current.Shutdown(1);
            return true;
        }

        public void Deinitialize()
        {
            // Same teardown as RequestShutdown but without ending the application, so the message
            // loop stops only through window closing.
            if (m_mainWindow != null)
            {
                m_mainWindow.Cleanup();
                m_mainWindow.Close();
            }
        }

        private static string CheckUserDocument(string defaultValue)
        {
            // Cases, where d is the default: an empty setting is replaced by d and saved. An
            // existing folder is returned as is. A missing folder is created, and if creation
            // fails d is used without saving.
            string userLogRoot = Properties.Settings.Default.LogOutputDirectory;
            if (string.IsNullOrWhiteSpace(userLogRoot))
            {
                // The empty setting is replaced and saved, then the shared tail below creates the
                // folder if needed.
                userLogRoot = Properties.Settings.Default.LogOutputDirectory = defaultValue;
                Properties.Settings.Default.Save();
            }
            else if (Directory.Exists(userLogRoot))
            {
                return userLogRoot;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(userLogRoot);
                    return userLogRoot;
                }
                catch (Exception)
                {
                    // The fallback is not saved, so the broken setting is kept and retried on the
                    // next start.
                    userLogRoot = defaultValue;
                }
            }
            try
            {
                // Errors here are swallowed, so the returned path may point to a folder that does
                // not exist.
                if (!Directory.Exists(userLogRoot))
                {
                    Directory.CreateDirectory(userLogRoot);
                }
            }
            catch (Exception e)
            {
                // silence
            }
            return userLogRoot;
        }

        
        private static void OnUnhandledException(object o, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so both cases are logged.
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Log.Fatal($"An unhandled exception occured! Sympholight is shutting down.", ex);
            }
            else
            {
                Log.Fatal($"Critical exception! Sympholight is shutting down.");
            }
            // Buffering appenders across every repository are flushed so queued events reach their
            // targets before the process is killed below.
            var repositories = LogManager.GetAllRepositories();
            for (int i = 0; i < repositories.Length; i += 1)
            {
                foreach (var appender in repositories[i].GetAppenders())
                {
                    var bufferAppender  = appender as BufferingAppenderSkeleton;
                    bufferAppender?.Flush();
                }
            }
            // Blocks until the user closes the crash window, then the process is ended with Kill,
            // skipping normal shutdown.
            showCrashWindow(UserDocumentsLogsRoot);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private static void showCrashWindow(string logPath)
        {
            // Invoke runs the dialog on the UI thread and makes the calling thread wait until it
            // is closed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                new CrashWindow(logPath)
                {
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            });
        }

        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The event or its exception can be null, and that case only logs before the forced
            // exit.
            if (e?.Exception != null)
            {
                // Tasks that failed with a TimeoutException inside are marked observed and the
                // process keeps running.
                if (e.Exception.InnerException is TimeoutException)
                {
                    // ignore timeouts
                    e.SetObserved();
                    return;
                }
                // Recognises the case by searching the inner exception's stack trace text, so it
                // depends on that method name appearing there.
                if (e.Exception.InnerException?.StackTrace?.Contains("StartTransmission()") == true)
                {
                    // HACK: XPDevice disposes himself without servicing the enqueued writes, so we can't wait for the task to return.
                    e.SetObserved();
                    return;
                }
                Log.Fatal("Unhandled exception occured! Sympholight is shutting down." + e.Exception?.ToString(), e.Exception);
                var dispatcher = Application.Current?.Dispatcher;
                // The crash window is shown only from a thread other than the dispatcher's own. On
                // the UI thread, or without an application, the inner exception is logged instead.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(() => showCrashWindow(UserDocumentsLogsRoot));
                }
                else
                {
                    Log.Fatal("Critical exception! Sympholight is shutting down.", e.Exception.InnerException);
                }
                e.SetObserved();
            }
            else
            {
                Log.Fatal($"Unknown critical exception! Sympholight is shutting down.");
            }


            // Every path that reaches this line ends the process with -1, including the observed,
            // logged cases.
            Environment.Exit(-1);
        }

        [STAThread]
        public static int Main(string[] args)
        {
            Ribbon.LicenseManager.Register("Ribbon", "PerpetualMultiPlatform", "LICENSEE_PLACEHOLDER", "LICENSE_KEY_PLACEHOLDER");
            // The existing comment below requires IoC bootstrapping to be the first use of Log, so
            // nothing before it may log.
            SympholightInitialization.Initialize();
            // DO NOT touch/move this line!
            // This needs to be the first usage of Log!
            ILifetimeScope ioc = IoC.BootstrapApplication();
            string amLocalApp;
            string amRoamingApp;
            string amCommonApp;
            // On Unix and macOS only the local root is set, under the user's config folder. The
            // roaming and common roots are left empty.
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                amLocalApp = Path.Combine("~/.config/", Properties.Resources.SympholightName);
                amRoamingApp = "";
                amCommonApp = "";
            }
            else
            {
                amLocalApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Properties.Resources.SympholightName);
                amRoamingApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Properties.Resources.SympholightName);
                amCommonApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Properties.Resources.SympholightName);
            }
            // The three roots are passed as named constructor parameters, so the names must match
            // the path helper's parameter names.
            IPathHelper pathHelper = ioc.Resolve<IPathHelper>(new NamedParameter("LocalAppRoot", amLocalApp), new NamedParameter("RoamingAppRoot", amRoamingApp), new NamedParameter("CommonAppRoot", amCommonApp));
            try
            {
                // Collects the Logs folder of every versioned user profile, used below to spot log
                // paths carried over from older versions.
                string[] paths = pathHelper.GetAllVersionedPaths(RootPathKind.UserProfile, "Logs\\");
                try
                {
                    // Runs once per installation. Upgrade pulls values from earlier settings and
                    // then the Upgraded flag stops the step from repeating.
                    if (!Properties.Settings.Default.Upgraded)
                    {
                        Properties.Settings.Default.Upgrade();
                        // migrate from release 5.3.2611.1401 or earlier on, such wrongly recreated log path
                        for (int i = 0; i < paths.Length; i += 1)
                        {
                            // A carried-over log path equal to one of the versioned Logs folders
                            // is cleared, so CheckUserDocument later replaces it with the current
                            // version's folder.
                            if (Properties.Settings.Default.LogOutputDirectory == paths[i])
                            {
                                Properties.Settings.Default.LogOutputDirectory = null;
                                break;
                            }
                        }
                        Properties.Settings.Default.Upgraded = true;
                        // The saved layout is discarded on upgrade, so the window starts from its
                        // default layout.
                        Properties.Settings.Default.SavedLayout = string.Empty;
                        Properties.Settings.Default.Save();
                    }
                    
                }
                catch (Exception)
                {
                    // Even a failed upgrade is marked done, so a broken step is not retried on
                    // every start.
                    Properties.Settings.Default.Upgraded = true;
                    Properties.Settings.Default.Save();
                }
                // The versioned user profile root is created first so the Logs folder below has a
                // parent.
                string userDocumentRootRecover = pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "");
                if (!Directory.Exists(userDocumentRootRecover))
                {
                    Directory.CreateDirectory(userDocumentRootRecover);
                }
                UserDocumentsLogsRoot = CheckUserDocument(pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "Logs\\"));
            }
            catch (Exception exception)
            {
                // Walks inner exceptions until it finds a ConfigurationErrorsException that names
                // a file. If there is none, exception ends as null and only the reset below runs.
                while (exception != null && (exception as ConfigurationErrorsException)?.Filename == null)
                {
                    exception = exception.InnerException;
                }
                var configurationError = exception as ConfigurationErrorsException;
                if (configurationError != null)
                {
                    bool deleted = false;
                    try
                    {
                        // Deleting the damaged settings file lets the next start recreate it with
                        // defaults.
                        File.Delete(configurationError.Filename);
                        deleted = true;
                    }
                    catch (Exception)
                    {
                    }
                    if (deleted)
                    {
                        string location = Assembly.GetEntryAssembly().Location;
                        Process currentProcess = Process.GetCurrentProcess();
                        // Restarts the same executable with the original arguments, each wrapped
                        // in quotes, then kills this process so the new one starts from a fresh
                        // settings file.
                        Process.Start(new ProcessStartInfo(location, string.Join(" ", args.Select(arg => "\"" + arg + "\""))));
                        currentProcess.Kill();
                    }
                    else
                    {
                        var ioError = configurationError.InnerException as IOException;
                        // Only this HResult gets the in-use message and exits with -1. Any other
                        // failure to delete shows a warning and continues on defaults.
                        if (ioError != null && ioError.HResult == unchecked((int)0x80070020))
                        {
                            MessageBox.Show("The settings file of Sympholight is in use by another process. Please close all other instances and try again.",
                                Properties.Resources.SympholightName, MessageBoxButton.OK, MessageBoxImage.Error);
                            Environment.Exit(-1);
                        }
                        else
                        {
                            MessageBox.Show("The settings file of Sympholight is damaged and could not be removed. Default settings will be used.",
                                Properties.Resources.SympholightName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
                // Restores default settings in memory, so the log path is recomputed from the
                // default versioned Logs folder.
                Properties.Settings.Default.Reset();
                UserDocumentsLogsRoot = CheckUserDocument(pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Versioned, "Logs\\"));
            }

            // The handlers are attached only once UserDocumentsLogsRoot is known, since the crash
            // window is given that path.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            // The named registration is resolved with the log root and its return value is
            // ignored, so only the act of resolving matters here.
            ioc.ResolveNamed<IPlatformInformation>("{55DE4992-DDFC-4302-9F60-037E38A6A80B}", new NamedParameter("userDocumentsLogs", UserDocumentsLogsRoot));


            ISympholightConfigurationInternal configuration = ioc.Resolve<ISympholightConfigurationBuilder>().Build();

            // The instance id is derived from the path helper and stored before the backend is
            // resolved.
            configuration.InstanceId = CoreLifetimeManager.GetInstanceId(pathHelper);

            // Stored in the static field so frontend instances can reach it through Backend.
            m_backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", args));
            if (string.IsNullOrEmpty(configuration.Password))
            {
                // An empty configured password is replaced by the Base64 text of a freshly
                // generated hash.
                configuration.Password = Convert.ToBase64String(ioc.Resolve<IUserAuthorization>().GeneratePasswordHash());
            }
            // Run blocks for the whole session and its result becomes the process exit code. The
            // backend is disposed before the container.
            var result = m_backend.Run();
            m_backend.Dispose();
            IoC.Dispose();
            return result;
        }

        public static bool IsEqual(Brush aBrush1, Brush aBrush2)
        {
            // Brushes must have exactly the same runtime type. A derived type never equals its
            // base.
            if (aBrush1.GetType() != aBrush2.GetType())
                return false;
            // Solid brushes are equal when their colors match and their opacities differ by under
            // 0.0001. For example, 0.5 and 0.50005 count as equal.
            if (aBrush1 is SolidColorBrush)
                if (((SolidColorBrush)aBrush1).Color == ((SolidColorBrush)aBrush2).Color)
                    return Math.Abs(((SolidColorBrush)aBrush1).Opacity - (aBrush2 as SolidColorBrush).Opacity) < 0.0001;
                else
                    return false;
            if (aBrush1 is LinearGradientBrush)
            {
                // Each property check is combined with the running result, so one mismatch makes
                // result false while the remaining checks still run.
                bool result = ((LinearGradientBrush)aBrush1).ColorInterpolationMode == ((LinearGradientBrush)aBrush2).ColorInterpolationMode;
                result = ((LinearGradientBrush)aBrush1).EndPoint == ((LinearGradientBrush)aBrush2).EndPoint && result;
                result = ((LinearGradientBrush)aBrush1).MappingMode == ((LinearGradientBrush)aBrush2).MappingMode && result;
                result = Math.Abs(((LinearGradientBrush)aBrush1).Opacity - ((LinearGradientBrush)aBrush2).Opacity) < 0.0001 && result;
                result = ((LinearGradientBrush)aBrush1).StartPoint == ((LinearGradientBrush)aBrush2).StartPoint && result;
                result = ((LinearGradientBrush)aBrush1).SpreadMethod == ((LinearGradientBrush)aBrush2).SpreadMethod && result;
                result = ((LinearGradientBrush)aBrush1).GradientStops.Count == ((LinearGradientBrush)aBrush2).GradientStops.Count && result;
                // Stops are compared by index, so the same stops in a different order are unequal.
                // Offsets use the same 0.0001 tolerance.
                if (result && ((LinearGradientBrush)aBrush1).GradientStops.Count == ((LinearGradientBrush)aBrush2).GradientStops.Count)
                {
                    for (int i = 0; i < ((LinearGradientBrush)aBrush1).GradientStops.Count; ++i)
                    {
                        result = ((LinearGradientBrush)aBrush1).GradientStops[i].Color == ((LinearGradientBrush)aBrush2).GradientStops[i].Color;
                        result = Math.Abs(((LinearGradientBrush)aBrush1).GradientStops[i].Offset - ((LinearGradientBrush)aBrush2).GradientStops[i].Offset) < 0.0001 && result;
                        if (!result)
                            return false;
                    }
                }
                return result;
            }
            if (aBrush1 is RadialGradientBrush)
            {
                // Same scheme as the linear case, with origin and radii in place of start and end
                // points. The radii also use the 0.0001 tolerance.
                bool result = ((RadialGradientBrush)aBrush1).ColorInterpolationMode == ((RadialGradientBrush)aBrush2).ColorInterpolationMode;
                result = ((RadialGradientBrush)aBrush1).GradientOrigin == ((RadialGradientBrush)aBrush2).GradientOrigin && result;
                result = ((RadialGradientBrush)aBrush1).MappingMode == ((RadialGradientBrush)aBrush2).MappingMode && result;
                result = Math.Abs(((RadialGradientBrush)aBrush1).Opacity - ((RadialGradientBrush)aBrush2).Opacity) < 0.0001 && result;
                result = Math.Abs(((RadialGradientBrush)aBrush1).RadiusX - ((RadialGradientBrush)aBrush2).RadiusX) < 0.0001 && result;
                result = Math.Abs(((RadialGradientBrush)aBrush1).RadiusY - ((RadialGradientBrush)aBrush2).RadiusY) < 0.0001 && result;
                result = ((RadialGradientBrush)aBrush1).SpreadMethod == ((RadialGradientBrush)aBrush2).SpreadMethod && result;
                result = ((RadialGradientBrush)aBrush1).GradientStops.Count == ((RadialGradientBrush)aBrush2).GradientStops.Count && result;
                if (result && (aBrush1 as RadialGradientBrush).GradientStops.Count == ((RadialGradientBrush)aBrush2).GradientStops.Count)
                {
                    for (int i = 0; i < ((RadialGradientBrush)aBrush1).GradientStops.Count; ++i)
                    {
                        result = ((RadialGradientBrush)aBrush1).GradientStops[i].Color == ((RadialGradientBrush)aBrush2).GradientStops[i].Color;
                        result = Math.Abs(((RadialGradientBrush)aBrush1).GradientStops[i].Offset - ((RadialGradientBrush)aBrush2).GradientStops[i].Offset) < 0.0001 && result;
                        if (!result)
                            return false;
                    }
                }
                return result;
            }
            if (aBrush1 is ImageBrush)
            {
                bool result = ((ImageBrush)aBrush1).AlignmentX == ((ImageBrush)aBrush2).AlignmentX;
                result = ((ImageBrush)aBrush1).AlignmentY == ((ImageBrush)aBrush2).AlignmentY && result;
                result = Math.Abs(((ImageBrush)aBrush1).Opacity - ((ImageBrush)aBrush2).Opacity) < 0.0001 && result;
                result = ((ImageBrush)aBrush1).Stretch == ((ImageBrush)aBrush2).Stretch && result;
                result = ((ImageBrush)aBrush1).TileMode == ((ImageBrush)aBrush2).TileMode && result;
                result = ((ImageBrush)aBrush1).Viewbox == ((ImageBrush)aBrush2).Viewbox && result;
                result = ((ImageBrush)aBrush1).ViewboxUnits == ((ImageBrush)aBrush2).ViewboxUnits && result;
                result = ((ImageBrush)aBrush1).Viewport == ((ImageBrush)aBrush2).Viewport && result;
                result = ((ImageBrush)aBrush1).ViewportUnits == ((ImageBrush)aBrush2).ViewportUnits && result;
                // ImageSource is compared with the == operator instead of by image content.
                result = ((ImageBrush)aBrush1).ImageSource == ((ImageBrush)aBrush2).ImageSource && result;
                return result;
            }
            // Any other brush type, such as a visual or drawing brush, is reported unequal even
            // when both arguments are the same object.
            return false;
        }

        public bool UpdateThemeColors()
        {
            // Dark mode means the Office2016Black ribbon theme. The chosen mode decides which
            // resource file is removed and which replaces it.
            bool darkMode = ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme == ActiproSoftware.Windows.Themes.RibbonThemeNames.Office2016Black;
            string remove = darkMode ? ":proud_themes_light.xaml" : ":proud_themes.xaml";
            string insert = darkMode ? ":proud_themes.xaml" : ":proud_themes_light.xaml";
            // Only the first dictionary whose Source matches the file to remove is swapped, and
            // the method returns right after handling it.
            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; ++i)
            {
                if (Application.Current.Resources.MergedDictionaries[i].Source == null)
                    continue;
                // The comparison ignores case and matches the whole original source string.
                if (string.Compare(Application.Current.Resources.MergedDictionaries[i].Source.OriginalString, remove, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Application.Current.Resources.MergedDictionaries[i] = new ResourceDictionary() { Source = new Uri(insert, UriKind.Relative) };
                    // Every later dictionary that has a Source is recreated from it, so those
                    // dictionaries load again after the swap.
                    for (int j = i + 1; j < Application.Current.Resources.MergedDictionaries.Count; ++j)
                    {
                        string source = Application.Current.Resources.MergedDictionaries[j].Source?.OriginalString;
                        if (!string.IsNullOrEmpty(source))
                            Application.Current.Resources.MergedDictionaries[j] = new ResourceDictionary() { Source = new Uri(source, UriKind.Relative) };
                    }
                    var highlightingStyleRegistry = ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.AmbientHighlightingStyleRegistry.Instance;
                    // The two brushes swap roles with the mode. When switching to dark, styles
                    // drawn in Blue are redrawn in CornflowerBlue, and the reverse when switching
                    // to light.
                    var blackBrush = darkMode ? System.Windows.Media.Brushes.CornflowerBlue : System.Windows.Media.Brushes.Blue;
                    var whiteBrush = darkMode ? System.Windows.Media.Brushes.Blue : System.Windows.Media.Brushes.CornflowerBlue;
                    // Selects classification types whose style exists and whose foreground equals
                    // whiteBrush according to IsEqual. The list is fully enumerated as the loop
                    // changes the registry.
                    foreach (var typeToReregister in highlightingStyleRegistry.ClassificationTypes.Where(x => highlightingStyleRegistry[x] != null).Select(x => new { type = x, currentBrush = highlightingStyleRegistry[x].Foreground }).Where(x => x.currentBrush != null && IsEqual(x.currentBrush, whiteBrush)).Select(x => x.type))
                    {
                        // A style is changed by unregistering it and registering a new one with
                        // blackBrush as the foreground.
                        highlightingStyleRegistry.Unregister(typeToReregister);
                        highlightingStyleRegistry.Register(typeToReregister, new ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle(blackBrush));
                    }
                    return true;
                }
            }
            // False means no dictionary matched the file to remove, for example when the wanted
            // mode's file is already loaded.
            return false;


        }

    }
}
