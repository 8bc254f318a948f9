/*
 * Renders the settings page and applies changes to the web server port, username and password. A
 * POST whose tab argument equals this page's URI is validated first. If it passes, the values are
 * written to the in-memory configuration and saved to configuration.xml. The page then returns an
 * action that waits 2 seconds and reconfigures the HTTP server. That action travels inside the
 * ContentPage instead of running here, and the form always shows the configuration's current
 * values.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading;
using log4net;

using Torverex.Contracts.Internal;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Sympholight.Controlcenter
{
    internal sealed class ControlcenterSettingsPage : ControlcenterPageBase
    {
        private readonly ISympholightConfigurationInternal configuration;
        private readonly IPathHelper pathHelper;
        private readonly IUserAuthorization userAuthorization;

        private readonly string title;
        private readonly string uri;

        private readonly ILog log = LogManager.GetLogger("System", "SympholightControlcenterSettingsPage");

        public ControlcenterSettingsPage(ISympholightConfigurationInternal configuration, IPathHelper pathHelper, IUserAuthorization userAuthorization)
        {
            this.configuration = configuration;
            this.pathHelper = pathHelper;
            this.userAuthorization = userAuthorization;

            this.title = "Settings";
            this.uri = ControlcenterPath + "settings";
        }

        public string Title { get { return this.title; } }
        public override string Uri { get { return this.uri; } }

        public override bool DebugPage { get { return false; } }
        public override ResponsePage[] RenderPage(HttpContext context, ControlcenterSession session, string topLevelPath, bool isSecure, NameValueCollection arguments)
        {
            string loginStatus = null;
            string loginUsername = null;
            string settingsStatus = null;
            Action action = null;

            if (!isSecure)
            {
                // On an insecure connection the warning text goes into the username status slot,
                // but a POST is still processed.
                loginUsername = "Connection is not secured";
            }

            if (context.Request.HttpMethod == HttpMethod.Post)
            {
                // The null-conditional makes a missing arguments collection skip the update, as
                // does a tab that is not this page's URI.
                if (arguments?["tab"] == this.uri)
                {
                    string settingWebserverPort = arguments["0"];
                    string settingUsername = arguments["1"];
                    string settingPassword = arguments["passwordpredicate1"];
                    string settingPasswordEngage = arguments["passwordpredicate2"];

                    int wsport;
                    // Each failing check overwrites loginStatus, so only the last failure is
                    // shown. For example, a bad port plus an empty username shows "Please provide
                    // a username". Valid ports are 1 to 65535.
                    if (!int.TryParse(settingWebserverPort, out wsport) || wsport < 1 || wsport > 65535)
                    {
                        loginStatus = "Please input a valid number between 1 and 65535";
                    }
                    if (string.IsNullOrEmpty(settingUsername))
                    {
                        loginStatus = "Please provide a username";
                    }
                    // The two password fields are compared only when either is filled, so leaving
                    // both empty keeps the stored password.
                    if (!string.IsNullOrEmpty(settingPassword) || !string.IsNullOrEmpty(settingPasswordEngage))
                    {
                        if (!string.Equals(settingPassword, settingPasswordEngage, StringComparison.Ordinal))
                        {
                            loginStatus = "Please retype your password";
                        }
                    }
                    if (loginStatus == null)
                    {
                        // The configuration is changed in memory before saving. The in-memory
                        // values and the reconfigure action stay in place even when
                        // StoreConfiguration fails.
                        this.configuration.WebserverPort = wsport;

                        this.configuration.Username = settingUsername;

                        if(!string.IsNullOrEmpty(settingPassword))
                        {
                            // Only the Base64 text of the hash from GetPasswordHash is stored,
                            // never the password itself.
                            this.configuration.Password = Convert.ToBase64String(this.userAuthorization.GetPasswordHash(settingPassword));
                        }

                        action = new Action(() =>
                        {
                            // The action sleeps 2000 ms, then reconfigures the request's server
                            // with the updated configuration and false as the third argument.
                            Thread.Sleep(2000);
                            HttpServerConfigHelper.ReconfigureHttpServer(context.Server, this.configuration, false);
                        });

                        if(StoreConfiguration())
                        {
                            settingsStatus = "Setting changes saved successfully";
                        }
                        else
                        {
                            loginStatus = "Setting changes could not be saved";
                        }

                        // This entry is logged after every validated change, whether or not saving
                        // worked, and records the client's IP address.
                        this.log.Info(string.Format("Login credentials changed by user from IP {0}", context.Request.RemoteEndPoint.Address));
                    }
                }
            }

            // The model reads the port and username from the configuration, so after a successful
            // change the form shows the new values.
            var model = new SettingsModel(this.configuration.WebserverPort.ToString(), this.configuration.Username, loginStatus, loginUsername, settingsStatus);
            model.SetRenderState("default");
            return new ResponsePage[] { new ContentPage(this.Title, model.Render(), HttpStatusCode.OK, action) };
        }

        private bool StoreConfiguration()
        {
            // FileMode.Create creates configuration.xml under the local root path or truncates it,
            // and other readers are allowed meanwhile. Any exception from opening or saving is
            // logged as a warning and returns false.
            try
            {
                using (var configFileStream = new FileInfo(this.pathHelper.GetPath(RootPathKind.Local, VersionedPath.None, "configuration.xml")).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    this.configuration.SaveToXml(configFileStream);
                    return true;
                }
            }
            catch (Exception)
            {
                this.log.Warn("Could not write configuration file");
                return false;
            }
        }
    }
}
