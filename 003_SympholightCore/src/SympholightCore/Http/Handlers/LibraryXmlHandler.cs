using System.IO;
using System.Net;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Handlers
{
    /// <summary>
    /// Sends the media library as the XML file it is kept in.
    /// </summary>
    internal sealed class LibraryXmlHandler : IHttpRequestHandler
    {
        private readonly MediaManager _mediaManager;

        public LibraryXmlHandler(MediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        public string Key
        {
            get { return "/" + MediaManager.LibraryFileName; }
        }

        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return true;
        }

        public void Handle(HttpContext context)
        {
            string path = Path.Combine(_mediaManager.LibraryRootPath, MediaManager.LibraryFileName);
            if (!File.Exists(path))
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, "The media library has not been saved yet");
                return;
            }
            context.SendAndClose(File.ReadAllBytes(path), MimeTypeUtility.GetMimeType(path));
        }
    }
}
