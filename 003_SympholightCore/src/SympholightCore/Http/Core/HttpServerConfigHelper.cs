/*
 * Applies web-server settings from configuration to an HttpServer. It stops the server if the
 * address or port changed or the server was disabled, moves or adds the URL reservation, stores
 * the new address and port, starts the server when it is enabled or forced, and rebuilds the user
 * list. URL reservations go through an external helper executable next to the entry assembly; it
 * runs through the shell, the caller blocks until it exits, and exit code 0 counts as success. On
 * platforms other than Windows NT, every helper step is skipped and the boolean checks report
 * success.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Torverex.Contracts.Internal;
using log4net;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Core
{
    public static class HttpServerConfigHelper
    {
        private static ILog Logger = LogManager.GetLogger("Sympholight");

        /// <summary>
        /// The order matters: the change check must read the server's old address and port before
        /// they are overwritten, and the ACL is adjusted before the server restarts.
        /// </summary>
        public static void ReconfigureHttpServer(HttpServer webServer, ISympholightConfigurationInternal configuration, bool forceEnableWebserver = false)
        {
            // This is computed once, before NetworkInterface and Port are reassigned below. After
            // that assignment the comparison would always be equal.
            bool networkSettingChanged = configuration.WebserverIpAddress != webServer.NetworkInterface || configuration.WebserverPort != webServer.Port;
            if (webServer.IsRunning)
            {
                if (networkSettingChanged || !configuration.IsWebserverEnabled)
                {
                    try
                    {
                        // An HttpException during Stop is swallowed, so reconfiguration carries on
                        // either way.
                        webServer.Stop();
                    }
                    catch (HttpException)
                    {
                    }
                }
            }

            if (networkSettingChanged)
            {
                string oldAddressAndPort = string.Format("http://{0}:{1}/",
                                                         webServer.NetworkInterface == "0.0.0.0" ? "localhost" : webServer.NetworkInterface,
                                                         webServer.Port);
                string newAddressAndPort = string.Format("http://{0}:{1}/",
                                                         configuration.WebserverIpAddress == "0.0.0.0" ? "localhost" : configuration.WebserverIpAddress,
                                                         configuration.WebserverPort);

                // If the old address and port had permissions then reapply them for the new address and port
                bool hadPermissions = AddHttpUrlPermissionForUrl(oldAddressAndPort);
                if (hadPermissions)
                {
                    AddHttpUrlPermissionForUrl(oldAddressAndPort, newAddressAndPort);
                }
                else
                {
                    // Check for new address and port will be done in the EnsureValidUrlAcl method
                    EnsureValidUrlAcl(newAddressAndPort);
                }
                
                webServer.NetworkInterface = configuration.WebserverIpAddress;
                webServer.Port = configuration.WebserverPort;
            }

            // Both sides of '|' are evaluated, but with bool operands the result matches '||'. The
            // server starts when it is not running and is either enabled or forced.
            if (!webServer.IsRunning && (configuration.IsWebserverEnabled | forceEnableWebserver))
            {
                // When the address or port changed, the reservation was already handled above, so
                // this check only covers an unchanged address.
                if (!networkSettingChanged)
                {
                    string addressAndPort = string.Format("http://{0}:{1}/",
                                                         webServer.NetworkInterface == "0.0.0.0" ? "localhost" : webServer.NetworkInterface,
                                                         webServer.Port);

                    // The value is true only when the helper exited with 0 for "-adduri", or on a
                    // platform other than Windows NT.
                    bool needsAdding = AddHttpUrlPermissionForUrl(addressAndPort);
                    if(needsAdding)
                    {
                        EnsureValidUrlAcl(addressAndPort);
                    }
                }
                    
                try
                {
                    // Start failures are logged and not rethrown, so the caller cannot see from
                    // this method whether the server came up.
                    webServer.Start();
                }
                catch (HttpException ex)
                {
                    Logger.Error("HTTP exception", ex);
                }
            }

            // Setup authentication
            webServer.ClearUsers();
            // Existing users are always cleared first, so at most one user remains. With an empty
            // password none is added, and an empty username falls back to "Admin".
            if (!string.IsNullOrEmpty(configuration.Password))
            {
                webServer.AddUser(!string.IsNullOrEmpty(configuration.Username) ? configuration.Username : "Admin",
                                  configuration.Password);
            }
        }

        /// <summary>
        /// Asks the helper with "-hasaddition" whether the configured URL is reserved. It returns
        /// false when the helper is missing, fails to start or exits with any code other than 0.
        /// </summary>
        public static bool EnsureValidUrlAcl(ISympholightConfigurationInternal configuration)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }

            // If the entry assembly's directory resolves to null, the empty string makes the path
            // relative to the working directory.
            string helperExeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? String.Empty, @"Library\UrlAclServicesHelper.exe");
            string addressAndPort = string.Format("http://{0}:{1}/",
                                                    configuration.WebserverIpAddress == "0.0.0.0" ? "localhost" : configuration.WebserverIpAddress,
                                                    configuration.WebserverPort);

            if (File.Exists(helperExeFile))
            {
                Process helperProcess = Process.Start(new ProcessStartInfo(helperExeFile, "-hasaddition " + QuoteArgument(addressAndPort))
                {
                    UseShellExecute = true
                });

                if (helperProcess != null)
                {
                    helperProcess.WaitForExit();
                    // Codes 1 and 3 log the same message. Codes outside 0–3 are not logged and
                    // fall through to false.
                    switch (helperProcess.ExitCode)
                    {
                        case 0: // All good
                            return true;
                        case 1:
                            Logger.Error("Unauthorized, run as Administrator to add the address and port to the ACL");
                            break;
                        case 2:
                            Logger.Error("Command error");
                            break;
                        case 3:
                            Logger.Error("Unauthorized, run as Administrator to add the address and port to the ACL");
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This is the same "-adduri" call as the void EnsureValidUrlAcl, but without logging.
        /// Success is reported only by returning true on exit code 0.
        /// </summary>
        private static bool AddHttpUrlPermissionForUrl(string url)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }

            string helperExeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? String.Empty, @"Library\UrlAclServicesHelper.exe");

            if (File.Exists(helperExeFile))
            {
                Process helperProcess = Process.Start(new ProcessStartInfo(helperExeFile, "-adduri " + QuoteArgument(url))
                {
                    UseShellExecute = true
                });

                if (helperProcess != null)
                {
                    helperProcess.WaitForExit();
                    switch (helperProcess.ExitCode)
                    {
                        case 0: // All good
                            return true;
                        case 1:
                            return false;
                        case 2:
                            // Command error
                            return false;
                        case 3:
                            return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the helper with "-adduri" and logs failures by exit code. It returns nothing, so
        /// callers cannot tell whether it worked.
        /// </summary>
        private static void EnsureValidUrlAcl(string url)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            string helperExeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? String.Empty, @"Library\UrlAclServicesHelper.exe");

            if (File.Exists(helperExeFile))
            {
                Process helperProcess = Process.Start(new ProcessStartInfo(helperExeFile, "-adduri " + QuoteArgument(url))
                {
                    UseShellExecute = true
                });

                if (helperProcess != null)
                {
                    helperProcess.WaitForExit();
                    switch (helperProcess.ExitCode)
                    {
                        case 0: // All good
                            return;
                        case 1:
                            Logger.Error("Unauthorized, run as Administrator to add address and port");
                            break;
                        case 2:
                            Logger.Error("Command error");
                            break;
                        case 3:
                            Logger.Error("Unauthorized, run as Administrator to add address and port");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the helper to move a reservation with "-change &lt;old&gt; &lt;new&gt;", quoting
        /// each URL separately. Failures are logged only.
        /// </summary>
        private static void AddHttpUrlPermissionForUrl(string oldUrl, string newUrl)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            string helperExeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? String.Empty, @"Library\UrlAclServicesHelper.exe");

            if (File.Exists(helperExeFile))
            {
                Process helperProcess = Process.Start(new ProcessStartInfo(helperExeFile, "-change" + " " + QuoteArgument(oldUrl) + " " + QuoteArgument(newUrl))
                {
                    UseShellExecute = true
                });

                if (helperProcess != null)
                {
                    helperProcess.WaitForExit();
                    switch (helperProcess.ExitCode)
                    {
                        case 0: // All good
                            return;
                        case 1:
                            Logger.Error("Unauthorized, run as Administrator to add address and port");
                            break;
                        case 2:
                            Logger.Error("Command error");
                            break;
                        case 3:
                            Logger.Error("Unauthorized, run as Administrator to add address and port");
                            break;
                    }
                }
            }
        }

        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", String.Empty).TrimEnd('\\') + "\"";
        }
    }
}
