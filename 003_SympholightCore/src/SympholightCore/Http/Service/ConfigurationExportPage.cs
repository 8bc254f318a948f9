using System;
using System.Collections.Specialized;
using System.Net;

using Torverex.Contracts.Internal.Threading;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Core;
using A;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Status page for show serialization
    /// </summary>
    internal sealed class ConfigurationExportPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly ShowFileManager fileManager;
        private readonly ISynchronizationTarget synchronizationTarget;
        private readonly ModelLifetimeManager lifetimeManager;
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        // construction
        /// <summary>Initializes a new instance of the <see cref="ConfigurationExportPage"/> class.</summary>
        /// <param name="fileManager">The file manager</param>
        /// <param name="targetProvider">The synchronization target provider</param>
        /// <param name="lifetimeManager">The lifetime manager</param>
        public ConfigurationExportPage(ShowFileManager fileManager, ISynchronizationTarget targetProvider, ModelLifetimeManager lifetimeManager)
        {
            this.fileManager = fileManager;
            this.synchronizationTarget = targetProvider;
            this.lifetimeManager = lifetimeManager;

            this.title = EHC.H(284903); // Export configurations
            this.uri = EHC.H(284920); // /output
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
            lastSegment = lastSegment.Replace(EHC.H(140743) + this.Uri, string.Empty);
            var questionMarkIndex = lastSegment.IndexOf('?');
            if (questionMarkIndex > -1)
            {
                lastSegment = lastSegment.Substring(0, questionMarkIndex);
            }

            if (lastSegment == EHC.H(284770)) // "/repository/show.slitp"
            {
                httpContext.Response.AddHeader(EHC.H(284810), EHC.H(284849)); // "Content-Disposition", "attachment; filename=Sympholight.slitp"
                httpContext.Response.ContentType = EHC.H(284870); // "application/zip;charset=utf-8"
                this.synchronizationTarget.ExecuteSynchronized(() => { this.fileManager.SaveToStream(httpContext.Response.OutputStream, false, false, null, null); });
                httpContext.Response.Close();
                return ContentManager.HandledResults;
            }
            else if (lastSegment == EHC.H(284791)) // /repository/archive.slitp
            {
                httpContext.Response.AddHeader(EHC.H(284810), EHC.H(284849)); // "Content-Disposition", "attachment; filename=Sympholight.slitp"
                httpContext.Response.ContentType = EHC.H(137877); // "application/zip"
                this.synchronizationTarget.ExecuteSynchronized(() => { this.fileManager.SaveToStream(httpContext.Response.OutputStream, true, false, null, null); });
                httpContext.Response.Close();
                return ContentManager.HandledResults;
            }

            // generate the actual status page
            var status = new UnsavedChangesTemplate(this.lifetimeManager.IsDirty);

            // add it
            var result = new PageResult(this.Title, status.TransformText(), HttpStatusCode.OK, null);

            return new MenuResult[] { result };
        }
    }
}
