using System;
using System.IO;
using System.Net;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Content;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Handlers
{
    /// <summary>
    /// Sends the file of one medium of the media library, named by its id in the query (?id=...).
    /// </summary>
    internal sealed class MediaDataHandler : IHttpRequestHandler
    {
        private readonly MediaManager _mediaManager;

        public MediaDataHandler(MediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        public string Key
        {
            get { return @"/media"; }
        }

        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return true;
        }

        public void Handle(HttpContext context)
        {
            Guid id;
            var medium = Guid.TryParse(context.Request.QueryString["id"], out id) ? _mediaManager.FindById(id) as IMediaLibraryImageItemInternal : null;
            string path = string.IsNullOrEmpty(medium?.TranscodedFilePath) ? null : Path.Combine(_mediaManager.LibraryRootPath, medium.TranscodedFilePath);
            if (path == null || !File.Exists(path))
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, "Unknown medium");
                return;
            }
            context.SendAndClose(File.ReadAllBytes(path), MimeTypeUtility.GetMimeType(path));
        }
    }
}
