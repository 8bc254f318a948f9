using System;
using System.Collections.Generic;
using System.IO;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Content types of the files the web servers send, by file extension.
    /// </summary>
    public static class MimeTypeUtility
    {
        public const string MimeTextHtml = "text/html";
        public const string MimeTextPlain = "text/plain";
        public const string MimeApplicationJson = "application/json";
        public const string MimeApplicationOctetStream = "application/octet-stream";

        /// <summary>
        /// Content types by lower-case extension with its dot, e.g. ".html".
        /// </summary>
        public static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".htm", MimeTextHtml },
            { ".html", MimeTextHtml },
            { ".txt", MimeTextPlain },
            { ".log", MimeTextPlain },
            { ".css", "text/css" },
            { ".js", "application/javascript" },
            { ".json", MimeApplicationJson },
            { ".xml", "text/xml" },
            { ".svg", "image/svg+xml" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".ico", "image/x-icon" },
            { ".mp4", "video/mp4" },
            { ".webm", "video/webm" },
            { ".mp3", "audio/mpeg" },
            { ".wav", "audio/wav" },
            { ".woff", "font/woff" },
            { ".woff2", "font/woff2" },
            { ".ttf", "font/ttf" },
            { ".pdf", "application/pdf" },
            { ".zip", "application/zip" },
        };

        /// <summary>
        /// The content type for a file name or path by its extension; application/octet-stream
        /// for none, an unknown extension or null.
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            string extension = string.IsNullOrEmpty(fileName) ? null : Path.GetExtension(fileName.Replace('\\', '/'));
            return extension != null && ContentTypes.TryGetValue(extension, out string contentType) ? contentType : MimeApplicationOctetStream;
        }
    }
}
