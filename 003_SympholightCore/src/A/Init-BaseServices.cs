using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace A
{
    class ByteRange
    {
        private readonly string contentRange;
        private readonly long count;
        private readonly System.IO.FileInfo file;
        private readonly bool isSatisfiable;
        private readonly long offset;

        internal ByteRange(long? first, long? last, System.IO.FileInfo file)
        {
            if (!first.HasValue && !last.HasValue)
            {
                throw new ArgumentNullException(OPS.K(335210), OPS.K(335225));
            }

            if (null == file)
            {
                throw new ArgumentNullException(OPS.K(148269));
            }

            if (!first.HasValue)
            {
                long start = file.Length - last.GetValueOrDefault();
                this.offset = 0L > start ? 0L : start;
            }
            else
            {
                this.offset = first.Value;
                this.isSatisfiable = file.Length > first.Value;
            }

            if (!last.HasValue)
            {
                this.count = file.Length - this.Offset;
            }
            else if (!first.HasValue)
            {
                this.count = file.Length > last.Value ? last.Value : file.Length;
                this.isSatisfiable = true;
            }
            else if (last.Value < file.Length)
            {
                this.count = last.Value - this.Offset + 1L;
            }
            else
            {
                this.count = file.Length - this.Offset;
            }

            if (1L > this.Count)
            {
                this.isSatisfiable = false;
            }

            this.file = file;
            this.contentRange = string.Format(OPS.K(335314), this.FirstBytePosition, this.LastBytePosition, this.File.Length);
        }

        public string ContentRange
        {
            get { return this.contentRange; }
        }

        public long Count
        {
            get { return this.count; }
        }

        public System.IO.FileInfo File
        {
            get { return this.file; }
        }

        public long FirstBytePosition
        {
            get { return this.Offset; }
        }

        public bool IsSatifisfiable
        {
            get { return this.isSatisfiable; }
        }

        public long LastBytePosition
        {
            get { return this.Offset + this.Count - 1L; }
        }

        public long Offset
        {
            get { return this.offset; }
        }

        public static ByteRange Parse(string text, System.IO.FileInfo file)
        {
            ByteRange range = null;
            string[] parts = text?.Split('-');
            if (parts != null && 2 == parts.Length)
            {
                long? first = null;
                long? last = null;
                bool invalid = false;
                long value;
                if (!string.IsNullOrEmpty(parts[0]))
                {
                    invalid = !long.TryParse(parts[0], out value);
                    first = invalid ? (long?)null : value;
                }

                if (!invalid && !string.IsNullOrWhiteSpace(parts[1]))
                {
                    invalid = !long.TryParse(parts[1], out value);
                    last = invalid ? (long?)null : value;
                }

                if (!invalid && (first.HasValue || last.HasValue) &&
                    (!first.HasValue || !last.HasValue || last.Value >= first.Value))
                {
                    range = new ByteRange(first, last, file);
                }
            }

            return range;
        }

        public void WriteTo(System.IO.FileStream source, System.IO.Stream target)
        {
            this.WriteTo(source, target, new byte[4096]);
        }

        public void WriteTo(System.IO.FileStream source, System.IO.Stream target, byte[] buffer)
        {
            if (null == source)
            {
                throw new ArgumentNullException(OPS.K(334971));
            }

            if (null == target)
            {
                throw new ArgumentNullException(OPS.K(334984));
            }

            if (null == buffer)
            {
                throw new ArgumentNullException(OPS.K(335007));
            }

            if (0 == buffer.Length)
            {
                throw new ArgumentException(OPS.K(335020));
            }

            if (source.Name != this.File.FullName)
            {
                throw new ArgumentException(OPS.K(335111));
            }

            if (0L < this.Count)
            {
                source.Seek(this.Offset, System.IO.SeekOrigin.Begin);
                long num = this.Count;
                while (0L < num)
                {
                    int num2 = source.Read(buffer, 0, (int)((long)buffer.Length < num ? (long)buffer.Length : num));
                    if (0 == num2)
                    {
                        throw new System.IO.EndOfStreamException();
                    }

                    target.Write(buffer, 0, num2);
                    num -= num2;
                }
            }
        }
    }

    sealed class StaticFileHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        private readonly bool requiresAuthentication;

        private readonly string defaultContentType;

        private readonly System.Security.PermissionSet permissions;

        private readonly bool createIndices;

        private readonly string directory;

        private readonly string key;

        public StaticFileHandler(string directory, string key, bool requiresAuthentication, bool createIndices, string defaultContentType = "application/octet-stream")
        {
            this.requiresAuthentication = requiresAuthentication;
            if (null == directory)
            {
                throw new ArgumentNullException(OPS.K(336522));
            }

            SympholightCore.Http.Core.HttpServer.CheckForValidHandlerKey(key);
            if (!System.IO.Directory.Exists(directory))
            {
                throw new ArgumentException(OPS.K(336541) + directory + OPS.K(336572), OPS.K(336522));
            }

            this.directory = directory;
            this.key = key;
            this.createIndices = createIndices;
            this.defaultContentType = (defaultContentType);
            this.permissions = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.None);
            this.permissions.AddPermission(new System.Security.Permissions.EnvironmentPermission(System.Security.Permissions
                .PermissionState.Unrestricted));
            this.permissions.AddPermission(new System.Security.Permissions.FileIOPermission(
                System.Security.Permissions.FileIOPermissionAccess.Read, this.Directory));
            this.permissions.AddPermission(new System.Security.Permissions.FileIOPermission(
                System.Security.Permissions.FileIOPermissionAccess.PathDiscovery, this.Directory));
        }

        public bool CreateIndices
        {
            get { return this.createIndices; }
        }

        public string Directory
        {
            get { return this.directory; }
        }

        public string Key
        {
            get { return this.key; }
        }

        public bool RequiresAuthentication(SympholightCore.Http.Core.HttpServer server, string url)
        {
            return this.requiresAuthentication;
        }

        public void Handle(SympholightCore.Http.Core.HttpContext context)
        {
            SympholightCore.Http.Core.HttpRequest request = context.Request;
            context.Response.AddHeader(OPS.K(335337), OPS.K(335364));
            string text = null;
            string text2 = System.Uri.UnescapeDataString(
                request.Url.AbsolutePath.Replace('/', System.IO.Path.DirectorySeparatorChar));
            string text3 = text2.Remove(0, System.Math.Min(text2.Length, this.Key.Length));
            if (text3 == OPS.K(335375))
            {
                text3 = string.Empty;
            }

            try
            {
                text = System.IO.Path.Combine(this.Directory, text3);
            }
            catch (ArgumentException)
            {
                context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound, null);
            }

            if (text != null)
            {
                this.permissions.PermitOnly();
                try
                {
                    string rootPath = System.IO.Path.GetFullPath(this.Directory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                    string fullPath = System.IO.Path.GetFullPath(text).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                    if (fullPath != rootPath && !fullPath.StartsWith(rootPath + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    {
                        throw new System.IO.FileNotFoundException();
                    }

                    this.ServePath(context, text);
                }
                catch (Exception ex)
                {
                    if (ex is System.Security.SecurityException || ex is System.IO.FileNotFoundException ||
                        ex is System.IO.DirectoryNotFoundException)
                    {
                        context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound, null);
                    }
                    else if (ex is UnauthorizedAccessException || ex is System.IO.IOException)
                    {
                        context.CloseWithHttpError(System.Net.HttpStatusCode.Forbidden, null);
                    }
                    else
                    {
                        context.Server.Log.Error(OPS.K(335400) + text3 + OPS.K(335425), ex);
                        context.CloseWithHttpError(System.Net.HttpStatusCode.InternalServerError, null);
                    }
                }
            }
        }

        public void SendDirectoryAsZip(SympholightCore.Http.Core.HttpContext e)
        {
            string text = string.Format(OPS.K(335498), DateTime.Now.ToString(OPS.K(335553)));
            e.Response.AddHeader(OPS.K(321757), OPS.K(335592) + text);
            e.Response.ContentType = OPS.K(335611);
            using (Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile())
            {
                zipFile.AddDirectory(this.Directory);
                zipFile.Save(e.Response.OutputStream);
            }
        }

        private string GetContentType(string extension)
        {
            string result;
            Torverex.Base.Utils.MimeTypeUtility.ContentTypes.TryGetValue(extension.ToLowerInvariant(), out result);
            return result ?? this.defaultContentType;
        }

        private static string CreateDirectoryListing(string path, System.IO.DirectoryInfo directoryInfo, string serverString)
        {
            DirectoryListingTemplate template = new DirectoryListingTemplate(path, serverString);
            foreach (var value in directoryInfo.GetDirectories())
            {
                if (0 == (value.Attributes & System.IO.FileAttributes.Hidden))
                {
                    template.Directories.Add(value);
                }
            }

            foreach (var value2 in directoryInfo.GetFiles())
            {
                if (0 == (value2.Attributes & System.IO.FileAttributes.Hidden))
                {
                    template.Files.Add(value2);
                }
            }

            template.Directories.Sort(new NameComparer());
            template.Files.Sort(new NameComparer());
            return template.TransformText();
        }

        private void ServeFile(SympholightCore.Http.Core.HttpContext e, System.IO.FileInfo x)
        {
            if (SympholightCore.Http.Core.HttpMethod.Get == e.Request.HttpMethod ||
                SympholightCore.Http.Core.HttpMethod.Head == e.Request.HttpMethod)
            {
                if (new Version(1,1) == e.Request.ProtocolVersion && null != e.Request.Headers.Get(OPS.K(335642)))
                {
                    this.ServeRanges(e, x);
                    return;
                }

                this.ServeWholeFile(e, x);
            }
        }

        private void ServeRanges(SympholightCore.Http.Core.HttpContext e, System.IO.FileInfo x)
        {
            if (SympholightCore.Http.Core.HttpMethod.Get == e.Request.HttpMethod ||
                SympholightCore.Http.Core.HttpMethod.Head == e.Request.HttpMethod)
            {
                string text = e.Request.Headers.Get(OPS.K(335642));
                if (text != null)
                {
                    string[] array = text.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    List<ByteRange> list = null;
                    bool flag = true;
                    bool flag2 = true;
                    if (2 != array.Length)
                    {
                        flag2 = false;
                    }
                    else if (OPS.K(335364) == array[0])
                    {
                        string[] array2 = array[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        list = new List<ByteRange>();
                        for (int i = 0; i < array2.Length; i++)
                        {
                            e.Server.Log.DebugFormat(OPS.K(335653), array2[i]);
                            ByteRange item = ByteRange.Parse(array2[i], x);
                            if (item != null) {
                                if (item.IsSatifisfiable)
                                {
                                    list.Add(item);
                                    continue;
                                }

                                e.Server.Log.DebugFormat(OPS.K(335762), item.ContentRange, item.Offset,
                                    item.Count);
                                flag = false;
                                break;
                            }

                            flag2 = false;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        e.CloseWithHttpError(System.Net.HttpStatusCode.RequestedRangeNotSatisfiable, null);
                        return;
                    }

                    if (!flag2) {
                        e.Server.Log.InfoFormat(OPS.K(335922), e.Request.RemoteEndPoint, text);
                        this.ServeWholeFile(e, x);
                        return;
                    }

                    if (list != null) {
                        e.Server.Log.InfoFormat(OPS.K(336078), list.Count);
                        if (1 == list.Count) {
                            this.ServeSingleRange(e, list[0]);
                            return;
                        }

                        this.ServeMultipleRanges(e, list);
                        return;
                    }

                    e.Server.Log.Error(OPS.K(336167));
                }
            }
        }

        private void ServeSingleRange(SympholightCore.Http.Core.HttpContext e, ByteRange x)
        {
            SympholightCore.Http.Core.HttpResponse response = e.Response;
            System.IO.FileInfo file = x.File;
            response.ContentLength = x.Count;
            response.ContentType = this.GetContentType(file.Extension);
            response.StatusCode = 206;
            response.AddHeader(OPS.K(336228), x.ContentRange);
            if (SympholightCore.Http.Core.HttpMethod.Get == e.Request.HttpMethod)
            {
                try
                {
                    using (System.IO.FileStream fileStream =
                        new System.IO.FileStream(file.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                            System.IO.FileShare.ReadWrite, 4096))
                    {
                        x.WriteTo(fileStream, response.OutputStream);
                    }
                }
                catch (Exception ex)
                {
                    e.Server.Log.Error(OPS.K(186961), ex);
                }
            }

            response.Close();
        }

        private void ServeMultipleRanges(SympholightCore.Http.Core.HttpContext e, List<ByteRange> x)
        {
            string text = OPS.K(336255) + Guid.NewGuid().ToString(OPS.K(336272));
            string text2 = this.GetContentType(x[0].File.Extension);
            string[] array = new string[x.Count + 1];
            array[x.Count] = OPS.K(149500) + text + OPS.K(149232);
            long num = array[x.Count].Length;
            for (int i = 0; i < x.Count; i++)
            {
                array[i] = OPS.K(149500) + text + OPS.K(336275) + text2 + OPS.K(336308) + x[i].ContentRange +
                           OPS.K(149491);
                num += array[i].Length;
                num += x[i].Count;
            }

            e.Response.StatusCode = 206;
            e.Response.ContentLength = num;
            e.Response.ContentType = OPS.K(336343) + text;
            if (SympholightCore.Http.Core.HttpMethod.Get == e.Request.HttpMethod)
            {
                try
                {
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(x[0].File.FullName,
                               System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096))
                    {
                        byte[] bytes;
                        for (int j = 0; j < x.Count; j++)
                        {
                            bytes = Encoding.ASCII.GetBytes(array[j]);
                            e.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            x[j].WriteTo(fileStream, e.Response.OutputStream);
                        }

                        bytes = Encoding.ASCII.GetBytes(array[x.Count]);
                        e.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception ex)
                {
                    e.Server.Log.Error(OPS.K(336406), ex);
                }
            }

            e.Response.Close();
        }

        private void ServeWholeFile(SympholightCore.Http.Core.HttpContext e, System.IO.FileInfo x)
        {
            e.Response.ContentLength = x.Length;
            e.Response.ContentType = this.GetContentType(x.Extension);
            if (SympholightCore.Http.Core.HttpMethod.Get == e.Request.HttpMethod)
            {
                using (System.IO.FileStream fileStream =
                       new System.IO.FileStream(x.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                           System.IO.FileShare.Read, 4096))
                {
                    try
                    {
                        fileStream.CopyTo(e.Response.OutputStream);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            e.Response.Close();
        }

        private static void RedirectToDirectory(SympholightCore.Http.Core.HttpContext e)
        {
            string text = e.Request.Url.GetComponents(
                UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path,
                UriFormat.Unescaped) + OPS.K(149850) +
                          e.Request.Url.GetComponents(UriComponents.Query, UriFormat.UriEscaped);
            e.Response.StatusCode = 301;
            e.Response.AddHeader(OPS.K(336505), text);
            MovedTemplate template = new MovedTemplate(text, e.Server.K());
            e.SendAndClose(template.TransformText(), OPS.K(186838));
        }

        private void ServePath(SympholightCore.Http.Core.HttpContext e, string x)
        {
            System.IO.FileAttributes attributes = System.IO.File.GetAttributes(x);
            string text;
            if (System.IO.FileAttributes.Directory == (attributes & System.IO.FileAttributes.Directory))
            {
                if (!e.Request.Url.AbsolutePath.EndsWith(OPS.K(149850), StringComparison.Ordinal))
                {
                    RedirectToDirectory(e);
                    return;
                }

                if (this.CreateIndices)
                {
                    text = StaticFileHandler.CreateDirectoryListing(Uri.UnescapeDataString(e.Request.Url.AbsolutePath),
                        new System.IO.DirectoryInfo(x), e.Server.K());
                    e.SendAndClose(text, OPS.K(186838));
                    return;
                }

                e.CloseWithHttpError(System.Net.HttpStatusCode.Forbidden, null);
                return;
            }

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(x);
            if (System.IO.FileAttributes.Hidden == (fileInfo.Attributes & System.IO.FileAttributes.Hidden))
            {
                throw new System.IO.FileNotFoundException();
            }

            this.ServeFile(e, fileInfo);
        }

        private class NameComparer : IComparer<System.IO.FileSystemInfo>
        {
            public int Compare(System.IO.FileSystemInfo x, System.IO.FileSystemInfo y) {
                return string.Compare(x?.Name, y?.Name, StringComparison.Ordinal);
            }
        }

    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    class DirectoryListingTemplate : DirectoryListingTemplateBase
    {
        private readonly string directoryPath;

        private readonly string serverString;

        public readonly List<System.IO.DirectoryInfo> Directories = new List<System.IO.DirectoryInfo>();

        public readonly List<System.IO.FileInfo> Files = new List<System.IO.FileInfo>();

        public DirectoryListingTemplate(string directoryPath, string serverString)
        {
            this.directoryPath = directoryPath;
            this.serverString = serverString;
        }

        public virtual string TransformText()
        {
            this.Write(OPS.K(336607));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DirectoryPath));
            this.Write(OPS.K(336995));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DirectoryPath));
            this.Write(OPS.K(337076));
            foreach (System.IO.DirectoryInfo directoryInfo in Directories)
            {
                this.Write(OPS.K(337404));
                this.Write(this.ToStringHelper.ToStringWithCulture(Uri.EscapeDataString(directoryInfo.Name)));
                this.Write(OPS.K(337443));
                this.Write(this.ToStringHelper.ToStringWithCulture(directoryInfo.Name));
                this.Write(OPS.K(337450));
                this.Write(this.ToStringHelper.ToStringWithCulture(directoryInfo.LastWriteTime));
                this.Write(OPS.K(337479));
            }

            foreach (System.IO.FileInfo fileInfo in Files)
            {
                this.Write(OPS.K(337404));
                this.Write(this.ToStringHelper.ToStringWithCulture(Uri.EscapeDataString(fileInfo.Name)));
                this.Write(OPS.K(199906));
                this.Write(this.ToStringHelper.ToStringWithCulture(fileInfo.Name));
                this.Write(OPS.K(337522));
                this.Write(this.ToStringHelper.ToStringWithCulture(fileInfo.LastWriteTime));
                this.Write(OPS.K(337549));
                this.Write(this.ToStringHelper.ToStringWithCulture(fileInfo.Length));
                this.Write(OPS.K(337596));
            }

            this.Write(OPS.K(337621));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.ServerString));
            this.Write(OPS.K(337684));
            return this.GenerationEnvironment.ToString();
        }

        public string DirectoryPath
        {
            get { return this.directoryPath; }
        }

        public string ServerString
        {
            get { return this.serverString; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    class DirectoryListingTemplateBase
    {
        private StringBuilder generationEnvironmentField;

        private System.CodeDom.Compiler.CompilerErrorCollection errorsField;

        private List<int> indentLengthsField;

        private string currentIndentField = "";

        private bool endsWithNewline;

        private IDictionary<string, object> sessionField;

        private DirectoryListingTemplateBase.ToStringInstanceHelper toStringHelperField = new DirectoryListingTemplateBase.ToStringInstanceHelper();

        public DirectoryListingTemplateBase()
        {
        }

        protected StringBuilder GenerationEnvironment
        {
            get
            {
                if (this.generationEnvironmentField == null)
                {
                    this.generationEnvironmentField = new StringBuilder();
                }

                return this.generationEnvironmentField;
            }
            set
            {
                this.generationEnvironmentField = value;
            }
        }

        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if (this.errorsField == null)
                {
                    this.errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }

                return this.errorsField;
            }
        }

        private List<int> IndentLengths
        {
            get
            {
                if (this.indentLengthsField == null)
                {
                    this.indentLengthsField = new List<int>();
                }

                return this.indentLengthsField;
            }
        }

        public string CurrentIndent
        {
            get { return this.currentIndentField; }
        }

        public virtual IDictionary<string, object> Session
        {
            get { return this.sessionField; }
            set { this.sessionField = value; }
        }

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }

            if (0 == this.GenerationEnvironment.Length || this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(this.currentIndentField);
                this.endsWithNewline = false;
            }

            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }

            if ("" == this.currentIndentField)
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }

            textToAppend = textToAppend.Replace(Environment.NewLine, Environment.NewLine + this.currentIndentField);
            if (this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, textToAppend.Length - this.currentIndentField.Length);
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }

        public void WriteLine(string textToAppend)
        {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        public void Write(string format, params object[] args)
        {
            this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError compilerError = new System.CodeDom.Compiler.CompilerError();
            compilerError.ErrorText = message;
            this.Errors.Add(compilerError);
        }

        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError compilerError = new System.CodeDom.Compiler.CompilerError();
            compilerError.ErrorText = message;
            compilerError.IsWarning = true;
            this.Errors.Add(compilerError);
        }

        public void PushIndent(string indent)
        {
            if (indent == null)
            {
                throw new ArgumentNullException(OPS.K(191318));
            }

            this.currentIndentField += indent;
            this.IndentLengths.Add(indent.Length);
        }

        public string PopIndent()
        {
            string text = "";
            if (0 < this.IndentLengths.Count)
            {
                int num = this.IndentLengths[this.IndentLengths.Count - 1];
                this.IndentLengths.RemoveAt(this.IndentLengths.Count - 1);
                if (0 < num)
                {
                    text = this.currentIndentField.Substring(this.currentIndentField.Length - num);
                    this.currentIndentField = this.currentIndentField.Remove(this.currentIndentField.Length - num);
                }
            }

            return text;
        }

        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            this.currentIndentField = "";
        }

        public DirectoryListingTemplateBase.ToStringInstanceHelper ToStringHelper
        {
            get { return this.toStringHelperField; }
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;

            public ToStringInstanceHelper()
            {
            }

            public IFormatProvider FormatProvider
            {
                get { return formatProviderField; }
                set
                {
                    if (value != null)
                    {
                        formatProviderField = value;
                    }
                }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(OPS.K(368968));
                }

                Type type = objectToConvert.GetType();
                System.Reflection.MethodInfo method = type.GetMethod(OPS.K(368999), new Type[]{typeof(IFormatProvider)});
                if (method == null)
                {
                    return objectToConvert.ToString();
                }

                return (string)method.Invoke(objectToConvert, new object[] { this.formatProviderField });
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    class MovedTemplate : MovedTemplateBase
    {
        private readonly string moveTarget;

        private readonly string serverString;

        public MovedTemplate(string moveTarget, string serverString)
        {
            this.moveTarget = moveTarget;
            this.serverString = serverString;
        }

        public virtual string TransformText()
        {
            this.Write(OPS.K(337741));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.MoveTarget));
            this.Write(OPS.K(338325));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.ServerString));
            this.Write(OPS.K(337684));
            return this.GenerationEnvironment.ToString();
        }

        public string MoveTarget
        {
            get { return this.moveTarget; }
        }

        public string ServerString
        {
            get { return this.serverString; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    class MovedTemplateBase
    {
        private StringBuilder generationEnvironmentField;

        private System.CodeDom.Compiler.CompilerErrorCollection errorsField;

        private List<int> indentLengthsField;

        private string currentIndentField = "";

        private bool endsWithNewline;

        private IDictionary<string, object> sessionField;

        private MovedTemplateBase.ToStringInstanceHelper toStringHelperField = new MovedTemplateBase.ToStringInstanceHelper();

        public MovedTemplateBase()
        {
        }

        protected StringBuilder GenerationEnvironment
        {
            get
            {
                if (this.generationEnvironmentField == null)
                {
                    this.generationEnvironmentField = new StringBuilder();
                }

                return this.generationEnvironmentField;
            }
            set
            {
                this.generationEnvironmentField = value;
            }
        }

        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if (this.errorsField == null)
                {
                    this.errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }

                return this.errorsField;
            }
        }

        private List<int> IndentLengths
        {
            get
            {
                if (this.indentLengthsField == null)
                {
                    this.indentLengthsField = new List<int>();
                }

                return this.indentLengthsField;
            }
        }

        public string CurrentIndent
        {
            get { return this.currentIndentField; }
        }

        public virtual IDictionary<string, object> Session
        {
            get { return this.sessionField; }
            set { this.sessionField = value; }
        }

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }

            if (0 == this.GenerationEnvironment.Length || this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(this.currentIndentField);
                this.endsWithNewline = false;
            }

            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }

            if ("" == this.currentIndentField)
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }

            textToAppend = textToAppend.Replace(Environment.NewLine, Environment.NewLine + this.currentIndentField);
            if (this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, textToAppend.Length - this.currentIndentField.Length);
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }

        public void WriteLine(string textToAppend)
        {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        public void Write(string format, params object[] args)
        {
            this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError compilerError = new System.CodeDom.Compiler.CompilerError();
            compilerError.ErrorText = message;
            this.Errors.Add(compilerError);
        }

        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError compilerError = new System.CodeDom.Compiler.CompilerError();
            compilerError.ErrorText = message;
            compilerError.IsWarning = true;
            this.Errors.Add(compilerError);
        }

        public void PushIndent(string indent)
        {
            if (indent == null)
            {
                throw new ArgumentNullException(OPS.K(191318));
            }

            this.currentIndentField += indent;
            this.IndentLengths.Add(indent.Length);
        }

        public string PopIndent()
        {
            string text = "";
            if (0 < this.IndentLengths.Count)
            {
                int num = this.IndentLengths[this.IndentLengths.Count - 1];
                this.IndentLengths.RemoveAt(this.IndentLengths.Count - 1);
                if (0 < num)
                {
                    text = this.currentIndentField.Substring(this.currentIndentField.Length - num);
                    this.currentIndentField = this.currentIndentField.Remove(this.currentIndentField.Length - num);
                }
            }

            return text;
        }

        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            this.currentIndentField = "";
        }

        public MovedTemplateBase.ToStringInstanceHelper ToStringHelper
        {
            get { return this.toStringHelperField; }
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;

            public ToStringInstanceHelper()
            {
            }

            public IFormatProvider FormatProvider
            {
                get { return formatProviderField; }
                set
                {
                    if (value != null)
                    {
                        formatProviderField = value;
                    }
                }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(OPS.K(368968));
                }

                Type type = objectToConvert.GetType();
                System.Reflection.MethodInfo method = type.GetMethod(OPS.K(368999), new Type[]{ typeof(IFormatProvider)});
                if (method == null)
                {
                    return objectToConvert.ToString();
                }

                return (string)method.Invoke(objectToConvert, new object[] { this.formatProviderField });
            }
        }
    }
}
