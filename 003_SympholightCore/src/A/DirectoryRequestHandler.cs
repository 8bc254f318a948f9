namespace A
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Security;
    using System.Security.Permissions;
    using System.Net;
    using System.Globalization;
    using System.CodeDom.Compiler;
    using System.Text;
    using SympholightCore.Http.Core;
    using Torverex.Base.Utils;
    using Ionic.Zip;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class DirectoryListingTemplate : DirectoryListingTemplateBase
    {
        
        private readonly string directoryPath;
        
        private readonly string serverString;
        
        public readonly List<DirectoryInfo> Directories = new System.Collections.Generic.List<System.IO.DirectoryInfo>();
        
        public readonly List<FileInfo> Files = new System.Collections.Generic.List<System.IO.FileInfo>();
        
        public DirectoryListingTemplate(string directoryPath, string serverString)
        {
            this.directoryPath = directoryPath;
            this.serverString = serverString;
        }
        
        public virtual string TransformText()
        {
            Write(EHC.H(291866));
            Write(this.ToStringHelper.ToStringWithCulture(DirectoryPath));
            Write(EHC.H(292254));
            Write(this.ToStringHelper.ToStringWithCulture(DirectoryPath));
            Write(EHC.H(292335));
            foreach (System.IO.DirectoryInfo x in Directories)
            {
                Write(EHC.H(292663));
                Write(this.ToStringHelper.ToStringWithCulture(System.Uri.EscapeDataString(x.Name)));
                Write(EHC.H(292702));
                Write(this.ToStringHelper.ToStringWithCulture(x.Name));
                Write(EHC.H(292709));
                Write(this.ToStringHelper.ToStringWithCulture(x.LastWriteTime));
                Write(EHC.H(292738));
            }
            foreach (System.IO.FileInfo fi in Files)
            {
                Write(EHC.H(292663));
                Write(this.ToStringHelper.ToStringWithCulture(System.Uri.EscapeDataString(fi.Name)));
                Write(EHC.H(185277));
                Write(this.ToStringHelper.ToStringWithCulture(fi.Name));
                Write(EHC.H(292781));
                Write(this.ToStringHelper.ToStringWithCulture(fi.LastWriteTime));
                Write(EHC.H(292808));
                Write(this.ToStringHelper.ToStringWithCulture(fi.Length));
                Write(EHC.H(292855));
            }
            Write(EHC.H(292880));
            Write(this.ToStringHelper.ToStringWithCulture(ServerString));
            Write(EHC.H(292943));
            return this.GenerationEnvironment.ToString();
        }
        
        public string DirectoryPath
        {
            get
            {
                return directoryPath;
            }
        }
        
        public string ServerString
        {
            get
            {
                return serverString;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class DirectoryListingTemplateBase
    {
        
        private StringBuilder generationEnvironmentField;
        
        private CompilerErrorCollection errorsField;
        
        private string currentIndentField = "";
        
        private List<int> indentLengthsField;
        
        private bool endsWithNewline;
        
        private IDictionary<string, object> sessionField;
        
        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
        
        public DirectoryListingTemplateBase()
        {
        }
        
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                if ((generationEnvironmentField == null))
                {
                    generationEnvironmentField = new System.Text.StringBuilder();
                }
                return generationEnvironmentField;
            }
            set
            {
                generationEnvironmentField = value;
            }
        }
        
        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if ((errorsField == null))
                {
                    errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return errorsField;
            }
        }
        
        private System.Collections.Generic.List<int> IndentLengths
        {
            get
            {
                if ((indentLengthsField == null))
                {
                    indentLengthsField = new System.Collections.Generic.List<int>();
                }
                return indentLengthsField;
            }
        }
        
        public string CurrentIndent
        {
            get
            {
                return currentIndentField;
            }
        }
        
        public virtual IDictionary<string, object> Session
        {
            get
            {
                return sessionField;
            }
            set
            {
                sessionField = value;
            }
        }
        
        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            if (((this.GenerationEnvironment.Length == 0) 
                        || endsWithNewline))
            {
                this.GenerationEnvironment.Append(currentIndentField);
                endsWithNewline = false;
            }
            if (textToAppend.EndsWith(System.Environment.NewLine, System.StringComparison.CurrentCulture))
            {
                endsWithNewline = true;
            }
            if ((currentIndentField.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(System.Environment.NewLine, (System.Environment.NewLine + currentIndentField));
            if (endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - currentIndentField.Length));
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        
        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            endsWithNewline = true;
        }
        
        public void Write(string format, params object[] args)
        {
            Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        
        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        
        public void PushIndent(string indent)
        {
            if ((indent == null))
            {
                throw new System.ArgumentNullException(EHC.H(184073));
            }
            currentIndentField = (currentIndentField + indent);
            this.IndentLengths.Add(indent.Length);
        }
        
        public string PopIndent()
        {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0))
            {
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
                if ((indentLength > 0))
                {
                    returnValue = currentIndentField.Substring((currentIndentField.Length - indentLength));
                    currentIndentField = currentIndentField.Remove((currentIndentField.Length - indentLength));
                }
            }
            return returnValue;
        }
        
        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            currentIndentField = "";
        }
        
        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return toStringHelperField;
            }
        }
        
        public class ToStringInstanceHelper
        {
            
            private IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;
            
            public ToStringInstanceHelper()
            {
            }
            
            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return formatProviderField;
                }
                set
                {
                    if ((value != null))
                    {
                        formatProviderField = value;
                    }
                }
            }
            
            public string ToStringWithCulture(object objectToConvert)
            {
                if ((objectToConvert == null))
                {
                    throw new System.ArgumentNullException(EHC.H(337938));
                }
                System.Reflection.MethodInfo method = objectToConvert.GetType().GetMethod(EHC.H(337969), new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                return ((string)(method.Invoke(objectToConvert, new object[] {
                                formatProviderField})));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class MovedPermanentlyTemplate : MovedPermanentlyTemplateBase
    {
        
        private readonly string moveTarget;
        
        private readonly string serverString;
        
        public MovedPermanentlyTemplate(string moveTarget, string serverString)
        {
            this.moveTarget = moveTarget;
            this.serverString = serverString;
        }
        
        public virtual string TransformText()
        {
            Write(EHC.H(293000));
            Write(this.ToStringHelper.ToStringWithCulture(MoveTarget));
            Write(EHC.H(293584));
            Write(this.ToStringHelper.ToStringWithCulture(ServerString));
            Write(EHC.H(292943));
            return this.GenerationEnvironment.ToString();
        }
        
        public string MoveTarget
        {
            get
            {
                return moveTarget;
            }
        }
        
        public string ServerString
        {
            get
            {
                return serverString;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class MovedPermanentlyTemplateBase
    {
        
        private StringBuilder generationEnvironmentField;
        
        private CompilerErrorCollection errorsField;
        
        private string currentIndentField = "";
        
        private List<int> indentLengthsField;
        
        private bool endsWithNewline;
        
        private IDictionary<string, object> sessionField;
        
        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
        
        public MovedPermanentlyTemplateBase()
        {
        }
        
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                if ((generationEnvironmentField == null))
                {
                    generationEnvironmentField = new System.Text.StringBuilder();
                }
                return generationEnvironmentField;
            }
            set
            {
                generationEnvironmentField = value;
            }
        }
        
        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if ((errorsField == null))
                {
                    errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return errorsField;
            }
        }
        
        private System.Collections.Generic.List<int> IndentLengths
        {
            get
            {
                if ((indentLengthsField == null))
                {
                    indentLengthsField = new System.Collections.Generic.List<int>();
                }
                return indentLengthsField;
            }
        }
        
        public string CurrentIndent
        {
            get
            {
                return currentIndentField;
            }
        }
        
        public virtual IDictionary<string, object> Session
        {
            get
            {
                return sessionField;
            }
            set
            {
                sessionField = value;
            }
        }
        
        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            if (((this.GenerationEnvironment.Length == 0) 
                        || endsWithNewline))
            {
                this.GenerationEnvironment.Append(currentIndentField);
                endsWithNewline = false;
            }
            if (textToAppend.EndsWith(System.Environment.NewLine, System.StringComparison.CurrentCulture))
            {
                endsWithNewline = true;
            }
            if ((currentIndentField.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(System.Environment.NewLine, (System.Environment.NewLine + currentIndentField));
            if (endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - currentIndentField.Length));
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        
        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            endsWithNewline = true;
        }
        
        public void Write(string format, params object[] args)
        {
            Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        
        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        
        public void PushIndent(string indent)
        {
            if ((indent == null))
            {
                throw new System.ArgumentNullException(EHC.H(184073));
            }
            currentIndentField = (currentIndentField + indent);
            this.IndentLengths.Add(indent.Length);
        }
        
        public string PopIndent()
        {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0))
            {
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
                if ((indentLength > 0))
                {
                    returnValue = currentIndentField.Substring((currentIndentField.Length - indentLength));
                    currentIndentField = currentIndentField.Remove((currentIndentField.Length - indentLength));
                }
            }
            return returnValue;
        }
        
        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            currentIndentField = "";
        }
        
        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return toStringHelperField;
            }
        }
        
        public class ToStringInstanceHelper
        {
            
            private IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;
            
            public ToStringInstanceHelper()
            {
            }
            
            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return formatProviderField;
                }
                set
                {
                    if ((value != null))
                    {
                        formatProviderField = value;
                    }
                }
            }
            
            public string ToStringWithCulture(object objectToConvert)
            {
                if ((objectToConvert == null))
                {
                    throw new System.ArgumentNullException(EHC.H(337938));
                }
                System.Reflection.MethodInfo method = objectToConvert.GetType().GetMethod(EHC.H(337969), new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                return ((string)(method.Invoke(objectToConvert, new object[] {
                                formatProviderField})));
            }
        }
    }
    
    internal class ByteRange
    {
        
        private readonly string contentRange;
        
        private readonly long count;
        
        private readonly System.IO.FileInfo file;
        
        private readonly bool isSatisfiable;
        
        private readonly long offset;
        
        internal ByteRange(long? first, long? last, System.IO.FileInfo file)
        {
            if (((!first.HasValue
                        && !last.HasValue)))
            {
                throw new System.ArgumentNullException(EHC.H(293888), EHC.H(293903));
            }
            if ((file == null))
            {
                throw new System.ArgumentNullException(EHC.H(137624));
            }
            if ((!first.HasValue
                        && last.HasValue))
            {
                long off = (file.Length - last.GetValueOrDefault());
                offset = ((0L > off) ? 0L : off);
            }
            else
            {
                offset = first.Value;
                isSatisfiable = (file.Length > first.Value);
            }
            if ((!last.HasValue))
            {
                count = (file.Length - Offset);
            }
            else if ((!first.HasValue))
            {
                count = ((file.Length > last.Value) ? last.Value : file.Length);
                isSatisfiable = true;
            }
            else if ((last.Value < file.Length))
            {
                count = ((last.Value - Offset) 
                            + 1);
            }
            else
            {
                count = (file.Length - Offset);
            }
            if ((1L > Count))
            {
                isSatisfiable = false;
            }
            this.file = file;
            contentRange = string.Format(EHC.H(293992), this.First, this.Last, File.Length);
        }
        
        public string ContentRange
        {
            get
            {
                return contentRange;
            }
        }
        
        public long Count
        {
            get
            {
                return count;
            }
        }
        
        public System.IO.FileInfo File
        {
            get
            {
                return file;
            }
        }
        
        public long First
        {
            get
            {
                return Offset;
            }
        }
        
        public bool IsSatifisfiable
        {
            get
            {
                return isSatisfiable;
            }
        }
        
        public long Last
        {
            get
            {
                return ((Offset + Count) 
                            - 1);
            }
        }
        
        public long Offset
        {
            get
            {
                return offset;
            }
        }
        
        public static ByteRange Parse(string spec, FileInfo file)
        {
            ByteRange range = null;
            string[] bounds = spec?.Split(new char[] {
                        '-'});
            if ((2 == (bounds != null ? (int?)bounds.Length : (int?)null)))
            {
                long? first = default(long?);
                long? last = default(long?);
                bool invalid = false;
                if (!string.IsNullOrEmpty(bounds[0]))
                {
                    long firstValue = 0;
                    invalid = !long.TryParse(bounds[0], out firstValue);
                    first = (invalid ? null : ((long?)(firstValue)));
                }
                if ((!invalid
                            && !string.IsNullOrWhiteSpace(bounds[1])))
                {
                    long lastValue = 0;
                    invalid = !long.TryParse(bounds[1], out lastValue);
                    last = (invalid ? null : ((long?)(lastValue)));
                }
                if (((!invalid 
                            && (first.HasValue 
                            || last.HasValue)) 
                            && ((!first.HasValue 
                            || !last.HasValue) 
                            || (last.Value >= first.Value))))
                {
                    range = new ByteRange(first, last, file);
                }
            }
            return range;
        }
        
        public void WriteTo(FileStream source, Stream destination)
        {
            this.WriteTo(source, destination, new byte[4096]);
        }
        
        public void WriteTo(FileStream source, Stream destination, byte[] buffer)
        {
            if ((source == null))
            {
                throw new System.ArgumentNullException(EHC.H(293649));
            }
            if ((destination == null))
            {
                throw new System.ArgumentNullException(EHC.H(293662));
            }
            if ((buffer == null))
            {
                throw new System.ArgumentNullException(EHC.H(293685));
            }
            if ((buffer.Length == 0L))
            {
                throw new System.ArgumentException(EHC.H(293698));
            }
            if ((source.Name != File.FullName))
            {
                throw new System.ArgumentException(EHC.H(293789));
            }
            if ((0L < Count))
            {
                source.Seek(Offset, System.IO.SeekOrigin.Begin);
                long num = Count;
                while ((0L < num))
                {
                    int num2 = source.Read(buffer, 0, ((int)(((buffer.Length < num) ? buffer.Length : num))));
                    if ((num2 <= 0))
                    {
                        break;
                    }
                    destination.Write(buffer, 0, num2);
                    num = (num - num2);
                }
            }
        }
    }
    
    internal sealed class DirectoryRequestHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        
        private readonly bool requiresAuthentication;
        
        private readonly string defaultContentType;
        
        private readonly PermissionSet permissions;
        
        private readonly bool createIndices;
        
        private readonly string directory;
        
        private readonly string key;
        
        public DirectoryRequestHandler(string directory, string key, bool requiresAuthentication, bool createIndices, string defaultContentType = "application/octet-stream")
        {
            this.requiresAuthentication = requiresAuthentication;
            if ((directory == null))
            {
                throw new System.ArgumentNullException(EHC.H(295200));
            }
            HttpServer.CheckForValidHandlerKey(key);
            if ((!System.IO.Directory.Exists(directory)))
            {
                throw new System.ArgumentException((EHC.H(295219) + (directory + EHC.H(295250))), EHC.H(295200));
            }
            this.directory = directory;
            this.key = key;
            this.createIndices = createIndices;
            this.defaultContentType = defaultContentType;
            permissions = new PermissionSet(PermissionState.None);
            permissions.AddPermission(new EnvironmentPermission(PermissionState.Unrestricted));
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, Directory));
            permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.PathDiscovery, Directory));
        }
        
        public bool CreateIndices
        {
            get
            {
                return createIndices;
            }
        }
        
        public string Directory
        {
            get
            {
                return directory;
            }
        }
        
        public string Key
        {
            get
            {
                return key;
            }
        }
        
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return requiresAuthentication;
        }
        
        public void Handle(HttpContext context)
        {
            HttpRequest httpReqest = context.Request;
            context.Response.AddHeader(EHC.H(294015), EHC.H(294042));
            string systemPath = null;
            string path = System.Uri.UnescapeDataString(httpReqest.Url.AbsolutePath.Replace('/', Path.DirectorySeparatorChar));
            string partialPath = path.Remove(0, Math.Min(path.Length, Key.Length));
            if ((partialPath == EHC.H(294053)))
            {
                partialPath = String.Empty;
            }
            
            try
            {
                systemPath = Path.Combine(Directory, partialPath);
            }
            catch (System.ArgumentException)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            if ((systemPath != null))
            {
                permissions.PermitOnly();
                try
                {
                    string rootPath = Path.GetFullPath(Directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string fullPath = Path.GetFullPath(systemPath);
                    if ((!string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), rootPath, StringComparison.Ordinal) 
                                && !fullPath.StartsWith((rootPath + Path.DirectorySeparatorChar), StringComparison.Ordinal)))
                    {
                        throw new FileNotFoundException();
                    }
                    this.ServePath(context, systemPath);
                }
                catch (Exception exn)
                {
                    if (((exn is SecurityException) 
                                || ((exn is FileNotFoundException) 
                                || (exn is DirectoryNotFoundException))))
                    {
                        context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    }
                    else if (((exn is UnauthorizedAccessException) 
                                || (exn is IOException)))
                    {
                        context.CloseWithHttpError(HttpStatusCode.Forbidden, null);
                    }
                    else
                    {
                        context.Server.Log.Error((EHC.H(294078) + (partialPath + EHC.H(294103))), exn);
                        context.CloseWithHttpError(HttpStatusCode.InternalServerError, null);
                    }
                }
            }
        }
        
        public void SendDirectoryAsZip(HttpContext context)
        {
            string date = String.Format(EHC.H(294176), DateTime.Now.ToString(EHC.H(294231)));
            context.Response.AddHeader(EHC.H(284810), (EHC.H(294270) + date));
            context.Response.ContentType = EHC.H(294289);
            
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(Directory);
                zip.Save(context.Response.OutputStream);
            }
        }
        
        private string GetContentType(string extension)
        {
            string contentType;
            MimeTypeUtility.ContentTypes.TryGetValue(extension.ToLowerInvariant(), out contentType);
            return (contentType ?? defaultContentType);
        }
        
        private static string CreateDirectoryListing(string directoryPath, DirectoryInfo directoryInfo, string serverString)
        {
            DirectoryListingTemplate dirTemplate = new DirectoryListingTemplate(directoryPath, serverString);
            DirectoryInfo[] directories = directoryInfo.GetDirectories();
            {
                for (int i = 0; (i < directories.Length); i = (i + 1))
                {
                    DirectoryInfo directory = directories[i];
                    if (((directory.Attributes & FileAttributes.Hidden) == 0))
                    {
                        dirTemplate.Directories.Add(directory);
                    }
                }
            }
            FileInfo[] files = directoryInfo.GetFiles();
            {
                for (int i = 0; (i < files.Length); i = (i + 1))
                {
                    FileInfo file = files[i];
                    if (((file.Attributes & FileAttributes.Hidden) == 0))
                    {
                        dirTemplate.Files.Add(file);
                    }
                }
            }
            dirTemplate.Directories.Sort(new NameComparer());
            dirTemplate.Files.Sort(new NameComparer());
            return dirTemplate.TransformText();
        }
        
        private void SendFile(HttpContext context, FileInfo file)
        {
            if (((HttpMethod.Get == context.Request.HttpMethod) 
                        || (HttpMethod.Head == context.Request.HttpMethod)))
            {
                if (((new System.Version(1, 1) == context.Request.ProtocolVersion) 
                            && (context.Request.Headers.Get(EHC.H(294320)) != null)))
                {
                    this.SendRequestedRanges(context, file);
                }
                else
                {
                    this.SendWholeFile(context, file);
                }
            }
        }
        
        private void SendRequestedRanges(HttpContext context, FileInfo file)
        {
            if (((HttpMethod.Get == context.Request.HttpMethod) 
                        || (HttpMethod.Head == context.Request.HttpMethod)))
            {
                string hdr = context.Request.Headers.Get(EHC.H(294320));
                if ((hdr != null))
                {
                    string[] hdrParts = hdr.Split(new char[] {
                                '='}, StringSplitOptions.RemoveEmptyEntries);
                    List<ByteRange> parts = null;
                    bool tooLarge = true;
                    bool isValid = true;
                    if ((2 != hdrParts.Length))
                    {
                        isValid = false;
                    }
                    else if ((EHC.H(294042) == hdrParts[0]))
                    {
                        string[] composites = hdrParts[1].Split(new char[] {
                                    ','}, StringSplitOptions.RemoveEmptyEntries);
                        parts = new System.Collections.Generic.List<ByteRange>();
                        
                        for (int i = 0; (i < composites.Length); i++)
                        {
                            context.Server.Log.DebugFormat(EHC.H(294331), composites[i]);
                            ByteRange part = ByteRange.Parse(composites[i], file);
                            
                            if ((part != null))
                            {
                                if (part.IsSatifisfiable)
                                {
                                    parts.Add(part);
                                    continue;
                                }
                                context.Server.Log.DebugFormat(EHC.H(294440), part.ContentRange, part.Offset, part.Count);
                                tooLarge = false;
                                break;
                            }
                            isValid = false;
                            break;
                        }
                    }
                    if (!tooLarge)
                    {
                        context.CloseWithHttpError(HttpStatusCode.RequestedRangeNotSatisfiable, null);
                        return;
                    }
                    if (!isValid)
                    {
                        context.Server.Log.InfoFormat(EHC.H(294600), context.Request.RemoteEndPoint, hdr);
                        this.SendWholeFile(context, file);
                        return;
                    }
                    if ((parts != null))
                    {
                        context.Server.Log.InfoFormat(EHC.H(294756), parts.Count);
                        if ((1 == parts.Count))
                        {
                            this.SendRange(context, parts[0]);
                        }
                        else
                        {
                            this.SendMultipartRanges(context, parts);
                        }
                    }
                    else
                    {
                        context.Server.Log.Error(EHC.H(294845));
                    }
                }
            }
        }
        
        private void SendRange(HttpContext context, ByteRange range)
        {
            HttpResponse rsp = context.Response;
            FileInfo file = range.File;
            rsp.ContentLength = range.Count;
            rsp.ContentType = this.GetContentType(file.Extension);
            rsp.StatusCode = ((int)(HttpStatusCode.PartialContent));
            rsp.AddHeader(EHC.H(294906), range.ContentRange);
            if ((HttpMethod.Get == context.Request.HttpMethod))
            {
                
                try
                {
                    using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096))
                    {
                        range.WriteTo(fs, rsp.OutputStream);
                    }
                }
                catch (Exception exn)
                {
                    context.Server.Log.Error(EHC.H(176572), exn);
                }
            }
            rsp.Close();
        }
        
        private void SendMultipartRanges(HttpContext context, System.Collections.Generic.List<ByteRange> ranges)
        {
            string boundary = (EHC.H(294933) + System.Guid.NewGuid().ToString(EHC.H(294950)));
            string ct = this.GetContentType(ranges[0].File.Extension);
            string[] headers = new string[ranges.Count + 1];
            headers[ranges.Count] = (EHC.H(138838) + (boundary + EHC.H(138570)));
            long contentLength = headers[ranges.Count].Length;
            for (int i = 0; (i < ranges.Count); i++)
            {
                headers[i] = (EHC.H(138838) + (boundary + (EHC.H(294953) + (ct + (EHC.H(294986) + (ranges[i].ContentRange + EHC.H(138829)))))));
                contentLength = (contentLength + headers[i].Length);
                contentLength = (contentLength + ranges[i].Count);
            }
            context.Response.StatusCode = ((int)(HttpStatusCode.PartialContent));
            context.Response.ContentLength = contentLength;
            context.Response.ContentType = (EHC.H(295021) + boundary);
            if ((HttpMethod.Get == context.Request.HttpMethod))
            {
                
                try
                {
                    using (FileStream fs = new FileStream(ranges[0].File.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096))
                    {
                        for (int i = 0; (i < ranges.Count); i++)
                        {
                            byte[] data = System.Text.Encoding.ASCII.GetBytes(headers[i]);
                            context.Response.OutputStream.Write(data, 0, data.Length);
                            ranges[i].WriteTo(fs, context.Response.OutputStream);
                        }
                        byte[] ending = System.Text.Encoding.ASCII.GetBytes(headers[ranges.Count]);
                        context.Response.OutputStream.Write(ending, 0, ending.Length);
                    }
                }
                catch (Exception exn)
                {
                    context.Server.Log.Error(EHC.H(295084), exn);
                }
            }
            context.Response.Close();
        }
        
        private void SendWholeFile(HttpContext context, FileInfo file)
        {
            context.Response.ContentLength = file.Length;
            context.Response.ContentType = this.GetContentType(file.Extension);
            if ((HttpMethod.Get == context.Request.HttpMethod))
            {
                using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096))
                {
                    
                    try
                    {
                        stream.CopyTo(context.Response.OutputStream);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            context.Response.Close();
        }
        
        private static void RedirectToDirectory(HttpContext context)
        {
            string movedTo = (context.Request.Url.GetComponents((UriComponents.Scheme 
                                | (UriComponents.Host 
                                | (UriComponents.Port 
                                | UriComponents.Path))), UriFormat.Unescaped) + (EHC.H(140743) + context.Request.Url.GetComponents(UriComponents.Query, UriFormat.UriEscaped)));
            context.Response.StatusCode = ((int)(HttpStatusCode.Moved));
            context.Response.AddHeader(EHC.H(295183), movedTo);
            MovedPermanentlyTemplate template = new MovedPermanentlyTemplate(movedTo, context.Server.H());
            context.SendAndClose(template.TransformText(), EHC.H(176449));
        }
        
        private void ServePath(HttpContext context, string systemPath)
        {
            FileAttributes attributes = File.GetAttributes(systemPath);
            if ((FileAttributes.Directory == (attributes 
                        & FileAttributes.Directory)))
            {
                if (!context.Request.Url.AbsolutePath.EndsWith(EHC.H(140743), StringComparison.Ordinal))
                {
                    RedirectToDirectory(context);
                }
                else if (CreateIndices)
                {
                    string dir = CreateDirectoryListing(Uri.UnescapeDataString(context.Request.Url.AbsolutePath), new DirectoryInfo(systemPath), context.Server.H());
                    context.SendAndClose(dir, EHC.H(176449));
                }
                else
                {
                    context.CloseWithHttpError(HttpStatusCode.Forbidden, null);
                }
            }
            else
            {
                System.IO.FileInfo fi = new FileInfo(systemPath);
                if ((FileAttributes.Hidden 
                            == (fi.Attributes 
                            & FileAttributes.Hidden)))
                {
                    throw new FileNotFoundException();
                }
                this.SendFile(context, fi);
            }
        }
        
        private class NameComparer : IComparer<FileSystemInfo>
        {
            
            public NameComparer()
            {
            }
            
            public int Compare(FileSystemInfo x, FileSystemInfo y)
            {
                return String.Compare(x != null ? x.Name : null, y != null ? y.Name : null, StringComparison.Ordinal);
            }
        }
    }
}
