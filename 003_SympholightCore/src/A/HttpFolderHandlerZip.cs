using Ionic.Zip;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Text;
using Torverex.Base.Utils;
using SympholightCore.Http.Core;

namespace A
{
    internal sealed class HttpFolderHandlerZip : IHttpRequestHandler
    {
        private readonly string _defaultContentType;
        private readonly PermissionSet _permSet;

        /// <summary>
        ///     muss authentifiziert werden um die Datein abzurufen?
        /// </summary>
        private readonly bool _requiresAuthentication;

        /// <summary>
        ///     Konstruktor
        /// </summary>
        /// <param name="localDirectoryResourcePath">
        ///     lokaler Pfad der zu mappenden Resource (Wo liegt die Datei bzw. das Verzeichnis)
        /// </param>
        /// <param name="urlBaseResourcePath">
        ///     Absoluter url Pfad der zu mappenden Resource (ist ein Filter input, Registrierung erfolgt im HTTPServer zB
        ///     manager)
        /// </param>
        /// <param name="requiresAuthentication">Per Default Authentication</param>
        /// <param name="createIndices">
        ///     Erzeuge bzw. Darstellen des Verzeichnisbaumes des aktuellen Pfades (per Default
        ///     Verzeichnisse nicht listen)
        /// </param>
        /// <param name="defaultContentType">
        ///     DefaultMimeType falls keine passende Extension gefunden wird.
        /// </param>
        /// <exception cref="ArgumentException">Falls der lokale Directorypfad nicht gefunden wird.</exception>
        /// <exception cref="ArgumentNullException">Falls null argumente übergeben werden.</exception>
        public HttpFolderHandlerZip(string localDirectoryResourcePath, string urlBaseResourcePath, bool requiresAuthentication, bool createIndices, string defaultContentType = "application/octet-stream")
        {
            _requiresAuthentication = requiresAuthentication;

            if (localDirectoryResourcePath == null)
            {
                throw new ArgumentNullException(WSW.P(319554));
            }

            HttpServer.CheckForValidHandlerKey(urlBaseResourcePath);

            if (!System.IO.Directory.Exists(localDirectoryResourcePath))
            {
                throw new ArgumentException(WSW.P(319573) + localDirectoryResourcePath +
                                            WSW.P(319604),
                    WSW.P(319554));
            }

            Directory = localDirectoryResourcePath;
            Key = urlBaseResourcePath;
            CreateIndices = createIndices;
            _defaultContentType = defaultContentType;
            _permSet = new PermissionSet(PermissionState.None);
            _permSet.AddPermission(new EnvironmentPermission(PermissionState.Unrestricted));
            _permSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, Directory));
            _permSet.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, Directory));
        }

        /// <summary>
        ///     Per Default werden keine Verzeichnisse gelistet
        /// </summary>
        public bool CreateIndices { get; }

        /// <summary>
        ///     lokales Verzeichnis in der preoccupierte Dateien liegen
        /// </summary>
        public string Directory { get; }

        /// <summary>
        ///     http 'url' verzeichnis
        /// </summary>
        public string Key { get; }

        /// <summary>
        ///     indiziert ob für diese Anfrage eine Authentifizierung nötig ist
        /// </summary>
        /// <param name="server">aktuell laufender httpServer</param>
        /// <param name="url">die Url</param>
        /// <returns></returns>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return _requiresAuthentication;
        }

        /// <summary>
        ///     Handelt die angekommene Anfrage ab.
        /// </summary>
        /// <param name="context">Context der Anfrage</param>
        public void Handle(HttpContext context)
        {
            var request = context.Request;

            context.Response.AddHeader(WSW.P(318369),
                WSW.P(318396));

            string filepath = null;
            var uri = Uri.UnescapeDataString(request.Url.AbsolutePath.Replace('/', Path.DirectorySeparatorChar));

            var relativFilePath = uri.Remove(0, Math.Min(uri.Length, Key.Length));

            if (relativFilePath == WSW.P(318407))
            {
                relativFilePath = string.Empty;
            }

            try
            {
                filepath = Path.Combine(Directory, relativFilePath);
            }
            catch (ArgumentException)
            {
                // Fired if there are invalid path characters
                context.CloseWithHttpError(HttpStatusCode.NotFound);
            }

            if (filepath != null)
            {
                _permSet.PermitOnly();
                try
                {
                    var rootPath = Path.GetFullPath(Directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    var fullPath = Path.GetFullPath(filepath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    if (fullPath != rootPath && !fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    {
                        throw new FileNotFoundException();
                    }

                    ProcessRequest(context, filepath);
                }
                catch (Exception ex)
                {
                    if (ex is SecurityException || ex is FileNotFoundException || ex is DirectoryNotFoundException)

                    {
                        context.CloseWithHttpError(HttpStatusCode.NotFound);
                    }
                    else if (ex is UnauthorizedAccessException || ex is IOException)
                    {
                        context.CloseWithHttpError(HttpStatusCode.Forbidden);
                    }
                    else
                    {
                        context.Server.Log.Error(
                            WSW.P(318432) + relativFilePath +
                            WSW.P(318457), ex);
                        context.CloseWithHttpError(HttpStatusCode.InternalServerError);
                    }
                }
            }
        }

        /// <summary>
        ///     Schickt das gesamte Verzeichnis als Zip-Archiv
        /// </summary>
        /// <param name="context"></param>
        public void FetchAsZip(HttpContext context)
        {
            var zipName = string.Format(WSW.P(318530),
                DateTime.Now.ToString(WSW.P(318585)));
            context.Response.AddHeader(WSW.P(305304),
                WSW.P(318624) + zipName);
            context.Response.ContentType = WSW.P(318643);

            using (var zip = new ZipFile())
            {
                zip.AddDirectory(Directory);
                zip.Save(context.Response.OutputStream);
            }
        }

        /// <summary>
        ///     Liefert anhand der aufgelösten Fileextension einen MIME-Type.
        /// </summary>
        /// <param name="ext">Extension der Datei</param>
        /// <returns>
        ///     mappt files auf mime types
        /// </returns>
        private string GetContentTypeFromExtension(string ext)
        {
            string ct;
            MimeTypeUtility.ContentTypes.TryGetValue(ext.ToLowerInvariant(), out ct);

            return ct ?? _defaultContentType;
        }

        /// <summary>
        ///     Erzeugt die Verzeichnisstruktur im HTML Format
        /// </summary>
        /// <param name="baseView">
        ///     Relativer Realpath = Relativ zum urlPath im Bereich remotepath
        /// </param>
        /// <param name="directoryInfo">Aktuelles Verzeichnis</param>
        /// <param name="serverString">gibt das Name und Versions Info des Servers preis</param>
        /// <returns>
        ///     HTML Seite
        /// </returns>

        private static string RenderDirectory(string baseView, DirectoryInfo directoryInfo, string serverString)
        {
            var directoryPage = new HttpFolderHandlerCL(baseView, serverString);
            // add the directories and files.
            foreach (var dir in directoryInfo.GetDirectories())
            {
                if (0 == (dir.Attributes & FileAttributes.Hidden)) // not hidden
                {
                    directoryPage.Directories.Add(dir);
                }
            }

            foreach (var file in directoryInfo.GetFiles())
            {
                if (0 == (file.Attributes & FileAttributes.Hidden)) // not hidden
                {
                    directoryPage.Files.Add(file);
                }
            }

            directoryPage.Directories.Sort(new NameComparer());
            directoryPage.Files.Sort(new NameComparer());

            return directoryPage.Render();
        }

        /// <summary>
        ///     Bearbeitet die HTTP Anfrage unterschiedlich anhängig vom HTTP-Method Typ.
        ///     Liefert die Datei auch als Byte Buffer falls <see cref="HttpContentRange" /> gesetzt wurde.
        ///     Ansonsten wird der Datei in einen Stream verpackt.
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <param name="file">Datei; freihe auswahl des Verzeichnisinhaltes</param>
        private void HandleFileRequest(HttpContext context, FileInfo file)
        {
            var request = context.Request;
            var method = request.HttpMethod;

            if (HttpMethod.Get == method || HttpMethod.Head == method)
            {
                if ((new Version(1, 1) == request.ProtocolVersion) && (null != request.Headers.Get(WSW.P(318674))))
                {
                    HandleFileContentRangeRequest(context, file);
                }

                else
                {
                    HandleFileStreamRequest(context, file);
                }
            }
        }

        /// <summary>
        ///     Handellt den Teilweise und den vollständige Download von
        ///     Serverressourcen
        ///     Insofern die Header Rangerelantedn Informationen enthält
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <param name="file">Datei;</param>
        private void HandleFileContentRangeRequest(HttpContext context, FileInfo file)
        {
            var request = context.Request;
            var method = request.HttpMethod;

            if (HttpMethod.Get == method || HttpMethod.Head == method)
            {
                var range = request.Headers.Get(WSW.P(318674));

                if (null != range)
                {
                    // zerhacken aus dem Range Header
                    var hdrParts = range.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    List<HttpContentRange> parts = null;
                    var segments = true; // Gibt an ob alle Bereiche erfüllbar sind
                    var success = true; // Falls Parse Fehler dann natürlich false
                    
                    if (2 != hdrParts.Length) // es gibt enur 2 Varianten range -> start - range -> *
                    {
                        success = false;
                    }
                    else if (WSW.P(318396) == hdrParts[0]) // Standart Byte Range
                    {
                        var composites = hdrParts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); // Multipart Byte Ranges
                        parts = new List<HttpContentRange>();
                        for (var i = 0; i < composites.Length; i++)
                        {
                            context.Server.Log.DebugFormat(WSW.P(318685), composites[i]);

                            var part = HttpContentRange.Parse(composites[i], file);

                            if (null != part)
                            {
                                if (part.IsSatifisfiable)
                                {
                                    parts.Add(part);
                                }
                                else
                                {
                                    context.Server.Log.DebugFormat(WSW.P(318794), part.ContentRange,
                                        part.Offset, part.Count);
                                    segments = false;
                                    break;
                                }
                            }
                            else
                            {
                                success = false;
                                break;
                            }
                        }
                    }

                    if (!segments)
                    {
                        context.CloseWithHttpError(HttpStatusCode.RequestedRangeNotSatisfiable);
                    }
                    else if (!success)
                    {
                        context.Server.Log.InfoFormat(WSW.P(318954), request.RemoteEndPoint,
                            range);
                        HandleFileStreamRequest(context, file);
                    }
                    else if (null != parts)
                    {
                        context.Server.Log.InfoFormat(WSW.P(319110), parts.Count);
                        if (1 == parts.Count)
                        {
                            HandleFileContentRangeRequest(context, parts[0]);
                        }
                        else
                        {
                            HandleFileContentRangeRequest(context, parts);
                        }
                    }
                    else
                    {
                        context.Server.Log.Error(WSW.P(319199));
                    }
                    
                }
            }
        }

        /// <summary>
        ///     Eine einzelne Partsache.
        /// </summary>
        /// <param name="context">
        ///     Httpcontext
        /// </param>
        /// <param name="part">
        ///     Eine einzelne Httprange
        /// </param>
        private void HandleFileContentRangeRequest(HttpContext context, HttpContentRange part)
        {
            var response = context.Response;
            
            var partfile = part.File;
            response.ContentLength = part.Count;
            response.ContentType = GetContentTypeFromExtension(partfile.Extension);
            response.StatusCode = (int)HttpStatusCode.PartialContent;
            response.AddHeader(WSW.P(319260), part.ContentRange);
            
            if (HttpMethod.Get == context.Request.HttpMethod)
            {
                try
                {
                    using (var stream = new FileStream(partfile.FullName, FileMode.Open, FileAccess.Read,
                        FileShare.ReadWrite, 4096))
                    {
                        // copy out subsection to output stream
                        part.Write(stream, response.OutputStream); // No need for explizit doc stream 
                    }
                }
                catch (Exception ex)
                {
                    context.Server.Log.Error(WSW.P(175123), ex);
                }
            }

            response.Close();
        }

        private void HandleFileContentRangeRequest(HttpContext context, System.Collections.Generic.List<HttpContentRange> parts)
        {
            var response = context.Response;
            var file = parts[0].File; // same result as HandleFileContentRangeRequest(context,HttpContentRange) for 1 Element!
            var contentType = GetContentTypeFromExtension(file.Extension);
            var boundary = WSW.P(319287) + Guid.NewGuid().ToString(WSW.P(319304));
            var inserts = new string[parts.Count + 1]; // Mit dieser Methode werden die Nachrichtenteile generiert. es gibt sone vor kurze und sone geschichten ganz hinten
            inserts[parts.Count] = WSW.P(140047) + boundary + WSW.P(139779);
            long length =
                inserts[parts.Count].Length; // Die letzte und bei wiedem immer extra behandelt. Benötigte gesamtlänge
            // Fertige Messagetemplate wird dabei vorbereitet der Part quasi ist immer der gleiche (Seperator und das Template als Nachrichenzerhacker)
            for (var i = 0; i < parts.Count; i++)
            {
                inserts[i] = WSW.P(140047) + boundary + WSW.P(319307) + contentType +
                             WSW.P(319340) + parts[i].ContentRange + WSW.P(140038);
                length += inserts[i].Length;
                length += parts[i].Count;
            }

            response.StatusCode = (int)HttpStatusCode.PartialContent;
            response.ContentLength = length;
            response.ContentType = WSW.P(319375) + boundary;

            if (HttpMethod.Get == context.Request.HttpMethod)
            {
                try
                {
                    using (var stream = new FileStream(parts[0].File.FullName, FileMode.Open, FileAccess.Read,
                        FileShare.Read, 4096))
                    {
                        for (var i = 0; i < parts.Count; i++)
                        {
                            // Und hier schreibt er dann tatischlich den Post-inhalt und den stream ins output html
                            var partbuf = Encoding.ASCII.GetBytes(inserts[i]);
                            context.Response.OutputStream.Write(partbuf, 0, partbuf.Length); // Haue das Kram in den Steama bis voll bwz end
                            parts[i].Write(stream, context.Response.OutputStream); // Schreibe das File in den Stream was noch in den Buffer passt
                        }

                        var lastbuf = Encoding.ASCII.GetBytes(inserts[parts.Count]); // Krieg dein letztes Datenpaket!
                        context.Response.OutputStream.Write(lastbuf, 0, lastbuf.Length); // Ans ende drann tacken letztes Paket!
                    }
                }
                catch (Exception ex)
                {
                    context.Server.Log.Error(WSW.P(319438), ex);
                }
            }

            response.Close(); // DROP Download umai see ur nxt Download! und so.
        }

        /// <summary>
        ///     Schickt die Datei als File-Stream
        /// </summary>
        /// <param name="context">HttpContext der anfrage</param>
        /// <param name="file">Datei auf die zugrifen werden soll</param>
        private void HandleFileStreamRequest(HttpContext context, FileInfo file)
        {
            // we are going to simply return the file
            context.Response.ContentLength = file.Length;
            context.Response.ContentType = GetContentTypeFromExtension(file.Extension);

            if (HttpMethod.Get == context.Request.HttpMethod)
            {
                using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read,
                    4096))
                {
                    try
                    {
                        fileStream.CopyTo(context.Response.OutputStream);
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }

            context.Response.Close();
        }

        /// <summary>
        ///     Redirectied einen Pfad wenn sich der Ordner entspricht
        /// </summary>
        /// <param name="context">gekapselter context</param>
        private static void RedirectTo(HttpContext context)
        {
            // Ich lass mir hier einfach im Respond eine url bilden die dir jeweilige Ressource bezeichnet}
            // Die Url wird aber hier dann nicht mehr geändert sondern nur redirecteted

            var newUrlPath = context.Request.Url.GetComponents(
                                 UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path,
                                 UriFormat.Unescaped)
                             + WSW.P(140397)
                             + context.Request.Url.GetComponents(UriComponents.Query | UriComponents.KeepDelimiter, UriFormat.UriEscaped); // URL reforming

            context.Response.StatusCode = (int)HttpStatusCode.MovedPermanently;
            context.Response.AddHeader(WSW.P(319537), newUrlPath);
            // auf einen abschlussslashnase redirecten!

            var page = new HttpFolderHandlerMP(newUrlPath, context.Server.H());

            context.SendAndClose(page.Render(), WSW.P(175000));
        }

        /// <summary>
        ///     Verarbeitet die eintreffende Anfrage.
        ///     Und liefert entweder ein bestimmt File
        ///     einen Ordnenr bzwd das Verzeichnisindex
        ///     zurück.
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <param name="path">
        ///     Aktuelles Verzeichnis Pfad zb. Assets/i
        ///     Pfad der Datei ergibt sich mit der extension
        ///     zb jpeg -> path+extension
        /// </param>
        private void ProcessRequest(HttpContext context, string path)
        {
            if (!IsInsideDirectory(path))
            {
                throw new FileNotFoundException();
            }

            var attr = System.IO.File.GetAttributes(path);

            if (FileAttributes.Directory == (attr & FileAttributes.Directory))
            {
                // Damit relative html pfade aufgelöst werden können müssen bei Verzeichnissen Verzeichnisseinträge mit abschluss
                // slash versehen sein.
                if (!context.Request.Url.AbsolutePath.EndsWith(WSW.P(140397), StringComparison.Ordinal))
                {
                    RedirectTo(context);
                }
                else
                {
                    if (CreateIndices)
                    {
                        var page = RenderDirectory(Uri.UnescapeDataString(context.Request.Url.AbsolutePath),
                            new DirectoryInfo(path), context.Server.H());
                        context.SendAndClose(page, WSW.P(175000));
                    }
                    else
                    {
                        context.CloseWithHttpError(HttpStatusCode.Forbidden);
                    }
                }
            }
            else
            {
                var file = new FileInfo(path);
                if (FileAttributes.Hidden == (FileAttributes.Hidden & file.Attributes))
                {
                    // versuch der einsicht eines verschollenen wahrs
                    throw new FileNotFoundException();
                }

                HandleFileRequest(context, file);
            }
        }

        /// <summary>
        ///     Prüft, ob der aufgelöste Pfad innerhalb des lokalen Verzeichnisses liegt.
        /// </summary>
        private bool IsInsideDirectory(string path)
        {
            var root = Path.GetFullPath(Directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                       Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar,
                       root, StringComparison.OrdinalIgnoreCase);
        }

        private class NameComparer : IComparer<FileSystemInfo>
        {
            public int Compare(FileSystemInfo x, FileSystemInfo y)
            {
                return string.Compare(x?.Name, y?.Name, StringComparison.Ordinal);
            }
        }
    }
}
