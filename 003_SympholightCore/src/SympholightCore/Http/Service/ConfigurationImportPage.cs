using System;
using System.Collections.Specialized;
using System.Net;

using SympholightCore.Backup;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Internal;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Core;
using A;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Status page for loading show serialization data
    /// </summary>
    internal class ConfigurationImportPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly ShowFileManager fileManager;
        private readonly ISynchronizationTarget synchronizationTarget;
        private readonly IPathHelper pathHelper;
        private readonly ModelLifetimeManager lifetimeManager;
        private readonly IBackupManager backupManager;
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        // construction
        /// <summary>Initializes a new instance of the <see cref="ConfigurationImportPage"/> class.</summary>
        /// <param name="fileManager">The file manager object</param>
        /// <param name="targetProvider">The synchronization target provider</param>
        /// <param name="pathHelper">The path helper object</param>
        /// <param name="lifetimeManager">The lifetime manager</param>
        /// <param name="backupManager">The backup manager object</param>
        public ConfigurationImportPage(ShowFileManager fileManager, ISynchronizationTarget targetProvider, IPathHelper pathHelper, ModelLifetimeManager lifetimeManager, IBackupManager backupManager)
        {
            this.fileManager = fileManager;
            this.synchronizationTarget = targetProvider;
            this.pathHelper = pathHelper;
            this.lifetimeManager = lifetimeManager;
            this.backupManager = backupManager;
            this.title = EHC.H(285034); // Import configurations
            this.uri = EHC.H(285047); // /configs
        }

        //------------------------------------------------------------------------
        // properties
        /// <summary>Gets the title of the page.</summary>
        public string Title
        {
            get { return this.title; }
        }

        /// <summary>Gets the URI at which the page is served.</summary>
        public string Uri
        {
            get { return this.uri; }
        }

        /// <summary>Gets a value indicating whether the menu parses a POST body as form fields for this service.</summary>
        public bool ReadsFormData
        {
            get { return false; }
        }

        //------------------------------------------------------------------------
        // methods
        /// <summary>Serves the specified context.</summary>
        /// <param name="httpContext">The context.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="lastSegment">The last segment.</param>
        /// <param name="isAuthenticated">if set to <c>true</c> [the client has a valid authentication token].</param>
        /// <param name="queryKeyValues">The query key values.</param>
        /// <returns>The pages to serve.</returns>
        public MenuResult[] GetPages(HttpContext httpContext, Menu sessionManager, string lastSegment, bool isAuthenticated, NameValueCollection queryKeyValues)
        {
            string errorMessage = null;
            string statusMessage = null;

            // look for a successful upload
            bool success = lastSegment == EHC.H(140743) + this.Uri + EHC.H(284937); // "/configs/success"
            bool fileUploaded = lastSegment == EHC.H(140743) + this.Uri + EHC.H(284972); // "/configs/fileuploaded"

            // post done?
            if (httpContext.Request.HttpMethod == HttpMethod.Post && (success || fileUploaded))
            {
                int responseCode;
                String responseString;

                // use the helper to do the parsing and loading
                var resultString = SympholightCore.Http.Content.HttpMediaLibraryHandler.HandleShowOrBackup(httpContext, this.pathHelper, this.backupManager, this.synchronizationTarget, this.fileManager, false, out responseCode, out responseString, null);
                bool loadedSuccessfully = responseCode.Equals((int)HttpStatusCode.OK);

                if (loadedSuccessfully)
                {
                    statusMessage = resultString;
                }
                else
                {
                    errorMessage = resultString;
                }

                if (fileUploaded)
                {
                    // return raw status value
                    var data = !loadedSuccessfully
                        ? new ActionFailedTemplate(responseString, errorMessage).TransformText()
                        : new ActionCompletedTemplate(responseString, statusMessage).TransformText();

                    httpContext.SendAndClose(data, EHC.H(285015));
                    return ContentManager.HandledResults;
                }
            }

            // generate the actual status page
            var status = new ShowFileStateTemplate(this.lifetimeManager.IsDirty, errorMessage, statusMessage);

            // add it
            var result = new PageResult(this.Title, status.TransformText(), HttpStatusCode.OK, null);

            return new MenuResult[] { result };
        }
    }
}
