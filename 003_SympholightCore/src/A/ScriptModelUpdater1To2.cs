/*
 * Migrates a persisted script model from version 1 to 2. The old Data is a base64 zip holding a
 * name-to-Guid mapping entry, an assembly entry and one entry per script named by its Guid.
 * UpdateModel reads all of these, stores each converted script as its own base64 zip in Scripts,
 * and stores the assembly file as a base64 zip in ScriptAssembly. ConvertScript uses
 * FindNextImport, RemoveLegacyHeader and BuildHeader to move a script's statements into a fresh
 * header.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Base.Utils;
using Ionic.Zip;
using SympholightCore.ShowManagement.Persistence.ScriptModel;

namespace A
{
    
    internal class ScriptModelUpdater1To2 : IPersistentModelUpdater
    {
        /// <summary>
        /// These are the twelve names BuildHeader adds when any collected name starts with the
        /// first or the last of them.
        /// </summary>
        private readonly List<string> defaultImports;

        public ScriptModelUpdater1To2()
        {
            this.defaultImports = new List<string>
            {
                EHC.H(153372), EHC.H(153950), EHC.H(153997), EHC.H(154048), EHC.H(154097), EHC.H(154134), EHC.H(154179), EHC.H(154216), EHC.H(154267), EHC.H(154312), EHC.H(154357), EHC.H(153401)
            };
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentScriptModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 1 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentScriptModel model = previousModel as PersistentScriptModel;
            if (model == null || previousModel.Version != 1)
            {
                return previousModel;
            }

            // Both stay null when the archive lacks the matching entry; the later code copes
            // through the ?? fallback and the null check.
            IReadOnlyDictionary<string, Guid> scriptMapping = null;
            Assembly scriptAssembly = null;

            Dictionary<Guid, string> scripts = new Dictionary<Guid, string>();
            // Null or empty Data gives no scripts, yet the model still moves to version 2 with an
            // empty ScriptAssembly.
            if (!string.IsNullOrEmpty(model.Data))
            {
                using (MemoryStream stream = new MemoryStream(Base64.Decode(model.Data)))
                {
                    using (ZipFile zipFile = ZipFile.Read(stream))
                    {
                        foreach (ZipEntry entry in zipFile.Entries)
                        {
                            if (entry.FileName == EHC.H(153216))
                            {
                                using (MemoryStream xsvStream = new MemoryStream())
                                {
                                    entry.Extract(xsvStream);
                                    // Each descendant element named EHC.H(153265) becomes one
                                    // pair: one attribute gives the name key, and the other is
                                    // parsed as the Guid. A duplicate name, a missing attribute or
                                    // a malformed Guid throws, and nothing in this method catches
                                    // it.
                                    scriptMapping = new ReadOnlyDictionary<string, Guid>(XElement.Parse(Encoding.UTF8.GetString(xsvStream.ToArray())).Descendants(EHC.H(153265)).ToDictionary(element => (string)element.Attribute(EHC.H(156706)), element => Guid.Parse((string)element.Attribute(EHC.H(109299)))));
                                }
                            }
                            else if (entry.FileName.EndsWith(EHC.H(153278), StringComparison.Ordinal))
                            {
                                string tempPath = Path.GetTempPath();
                                // GetPathInFolder returns null when the entry name resolves
                                // outside the temp folder, and such an entry is neither extracted
                                // nor loaded.
                                string assemblyPath = GetPathInFolder(tempPath, entry.FileName);
                                if (assemblyPath != null)
                                {
                                    // DoNotOverwrite keeps any file already at that path, and
                                    // LoadFile then loads that file. A load failure is ignored and
                                    // leaves scriptAssembly as it was; with several such entries,
                                    // the last one loaded wins.
                                    entry.Extract(tempPath, ExtractExistingFileAction.DoNotOverwrite);
                                
                                    try
                                    {
                                        scriptAssembly = Assembly.LoadFile(assemblyPath);
                                    }
                                    catch (Exception)
                                    {}
                                }
                            }
                            else
                            {
                                Guid guid;
                                // Any other entry counts as a script only if its name, with
                                // EHC.H(153287) removed, parses as a Guid; the same string is
                                // appended again when the script is re-zipped below. A repeated
                                // Guid keeps the text of the later entry.
                                if (Guid.TryParse(entry.FileName.Replace(EHC.H(153287), string.Empty),
                                    out guid))
                                {
                                    using (MemoryStream scriptStream = new MemoryStream())
                                    {
                                        entry.Extract(scriptStream);
                                        scripts[guid] = Encoding.UTF8.GetString(scriptStream.ToArray());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The version is set before the scripts are converted, so failures below never leave
            // the model at version 1.
            model.Version = 2;

            foreach (var script in scripts)
            {
                try
                {
                    string scriptName = string.Empty;
                    // This is a reverse lookup from Guid to name: the first matching pair wins,
                    // and a script with no pair gets an empty Name.
                    foreach (var scriptElement in scriptMapping ?? new Dictionary<string, Guid>())
                    {
                        if (scriptElement.Value == script.Key)
                        {
                            scriptName = scriptElement.Key;
                            break;
                        }
                    }

                    PersistentScriptModelScript persistentScript = new PersistentScriptModelScript
                    {
                        ID = script.Key,
                        Name = scriptName
                    };

                    // Each script gets a zip with a single entry. Its source streams are disposed
                    // only after Save has read them, and the archive bytes go into Code as base64.
                    // Any exception drops this script silently, so Scripts can end up with fewer
                    // entries than were read.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (ZipFile zipFile = new ZipFile())
                        {
                            List<Stream> streams = new List<Stream>();
                            MemoryStream stream = new MemoryStream();
                            streams.Add(stream);
                            byte[] bytes = Encoding.UTF8.GetBytes(this.ConvertScript(script.Value));
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Seek(0, SeekOrigin.Begin);
                            zipFile.AddEntry(script.Key + EHC.H(153287), stream);
                            zipFile.Save(ms);
                            ms.Seek(0, SeekOrigin.Begin);
                            foreach (Stream strm in streams)
                            {
                                strm.Dispose();
                            }
                        }
                        persistentScript.Code = Convert.ToBase64String(ms.ToArray());
                    }
                    model.Scripts.Add(persistentScript);
                }
                catch (Exception)
                {}
            }

            // ScriptAssembly is cleared first, so it stays empty unless the repackaging below
            // completes.
            model.ScriptAssembly = string.Empty;
            if (scriptAssembly == null || scriptAssembly.Location == null)
            {
                return model;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ZipFile zipFile = new ZipFile())
                    {
                        List<Stream> streams = new List<Stream>();
                        // The file is opened read-only with ReadWrite sharing, so the open is not
                        // refused because of other handles already on the file.
                        FileStream fileStream = new FileStream(scriptAssembly.Location, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        streams.Add(fileStream);
                        // The entry is named with the bare file name, without the temp folder
                        // path.
                        zipFile.AddEntry(new FileInfo(scriptAssembly.Location).Name, fileStream);
                        zipFile.Save(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        foreach (Stream strm in streams)
                        {
                            strm.Dispose();
                        }
                        model.ScriptAssembly = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch (Exception)
            {}

            return model;
        }
        
        /// <summary>
        /// Resolves relativePath under folder and returns the full path only if it stays inside
        /// that folder. The added trailing separator stops a sibling such as "/tmp2" from passing a
        /// "/tmp" prefix test. For example, "../x" under "/tmp" resolves to "/x", which gives null.
        /// The prefix comparison ignores case.
        /// </summary>
        private static string GetPathInFolder(string folder, string relativePath)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Collects statements with FindNextImport until it returns -1, then removes them from last
        /// to first so the recorded indices stay valid. For statements at 0 (length 10) and 20
        /// (length 8), removing the one at 20 first leaves the other still at 0. When nothing is
        /// found, the code comes back unchanged with no header. The legacy header is removed before
        /// the new header is prepended, so the new header is never stripped.
        /// </summary>
        private string ConvertScript(string code)
        {
            List<ImportStatement> imports = new List<ImportStatement>();
            int position = 0;
            do
            {
                position = FindNextImport(code, imports, position);
            }
            while (position > -1);
            if (imports.Count == 0)
            {
                return code;
            }
            string text = code;
            for (int i = imports.Count - 1; i >= 0; i--)
            {
                text = text.Remove(imports[i].Index, imports[i].Length);
            }
            // Spaces, tabs and line breaks left at the front by the removals are trimmed, so the
            // body follows the header directly.
            return this.BuildHeader(imports) + this.RemoveLegacyHeader(text).TrimStart(new[] { ' ', '\n', '\r', '\t' });
        }
        
        /// <summary>
        /// Removes one span running from the start marker through the end marker, with the middle
        /// marker in between. The code is returned unchanged in these cases: the start or middle
        /// marker is missing; anything but whitespace lies between them; the start or end sits in a
        /// comment; or no end marker follows the middle. The end marker is the same string
        /// BuildHeader writes last, so a header of that shape is removed.
        /// </summary>
        private string RemoveLegacyHeader(string code)
        {
            string startMarker = EHC.H(153294);
            string middleMarker = EHC.H(153309);
            string endMarker = EHC.H(153322);
            try
            {
                int startIndex = code.IndexOf(startMarker, StringComparison.Ordinal);
                if (startIndex < 0)
                {
                    return code;
                }
                // The search for the middle marker begins one character past the end of the start
                // marker.
                int middleIndex = code.IndexOf(middleMarker, startIndex + startMarker.Length + 1, StringComparison.Ordinal);
                if (middleIndex < 0)
                {
                    return code;
                }
                if (code.Substring(startIndex + startMarker.Length, middleIndex - (startIndex + startMarker.Length)).Trim().Length > 0)
                {
                    return code;
                }
                if (IsInComment(startIndex, code))
                {
                    return code;
                }
                int endIndex = code.IndexOf(endMarker, middleIndex + middleMarker.Length, StringComparison.Ordinal);
                // IndexOf returns -1 when the end marker is absent, which is below this bound, so
                // a missing end marker keeps the code.
                if (endIndex < middleIndex + middleMarker.Length)
                {
                    return code;
                }
                if (IsInComment(endIndex, code))
                {
                    return code;
                }
                return code.Remove(startIndex, endIndex + endMarker.Length - startIndex);
            }
            catch (Exception)
            {
                return code;
            }
        }
        
        /// <summary>
        /// Looks backwards from position. It returns true if the text from the last line break (or
        /// the start of the code) up to position contains the line-comment string. It also returns
        /// true if the last block-start before position comes after the last block-end. For
        /// example, a block-start at 5 with no block-end (-1) gives true, while a block-end at 9
        /// gives false. Positions outside the code give false.
        /// </summary>
        private static bool IsInComment(int position, string code)
        {
            if (position < 0 || position >= code.Length)
            {
                return false;
            }
            string lineComment = EHC.H(153343);
            string blockStart = EHC.H(153348);
            string blockEnd = EHC.H(153353);
            char[] separator = new[] { '\r', '\n' };
            // The backward scan covers position characters, so index 0 itself is never checked.
            // The slice then begins at the break character, which does not change the Contains
            // test.
            int lineStart = code.LastIndexOfAny(separator, position, position);
            if (lineStart < 0)
            {
                lineStart = 0;
            }
            int lineLength = position - lineStart;
            if (lineLength > 0 && code.Substring(lineStart, lineLength).Contains(lineComment))
            {
                return true;
            }
            int blockStartIndex = code.LastIndexOf(blockStart, position, position, StringComparison.Ordinal);
            if (blockStartIndex >= 0 && code.LastIndexOf(blockEnd, position, position, StringComparison.Ordinal) < blockStartIndex)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Scans from start for the keyword EHC.H(153358) and returns where the next scan should
        /// begin. A keyword that is not standalone returns the index just past it, so scanning goes
        /// on. A standalone keyword followed by the closing string EHC.H(12354) forms a statement,
        /// which is kept only if its name passes IsValidName. No keyword, no closing string, or a
        /// start outside the code returns -1, which ends the scan.
        /// </summary>
        private static int FindNextImport(string code, List<ImportStatement> imports, int start)
        {
            if (start < 0 || start >= code.Length)
            {
                return -1;
            }
            int closeIndex = -1;
            int keywordIndex = code.IndexOf(EHC.H(153358), start, StringComparison.Ordinal);
            if (keywordIndex > -1)
            {
                if (IsStandaloneToken(keywordIndex, EHC.H(153358).Length, code))
                {
                    if (keywordIndex < code.Length)
                    {
                        closeIndex = code.IndexOf(EHC.H(12354), keywordIndex + 5, StringComparison.Ordinal);
                    }
                }
                else
                {
                    return keywordIndex + EHC.H(153358).Length;
                }
            }
            ImportStatement import = default(ImportStatement);
            // For example, a keyword at 10 and a closing string at 30 give Index 10 and Length 21.
            // Name is then Value.Substring(6, 14), which drops the first six characters and the
            // last one.
            if (keywordIndex > -1 && closeIndex > keywordIndex)
            {
                import.Index = keywordIndex;
                import.Length = closeIndex + 1 - keywordIndex;
                import.Value = code.Substring(import.Index, import.Length);
                import.Name = import.Value.Substring(6, import.Value.Length - 7);
                if (IsValidName(import.Name))
                {
                    imports.Add(import);
                }
                // This is returned even when the name is rejected, so an invalid statement stays
                // in the code and the scan moves past it.
                return closeIndex + 1;
            }
            return -1;
        }
        
        /// <summary>
        /// Each dot-separated part may hold only the ASCII letters A-Z and a-z and digits; any
        /// other character, including a space, fails the name. Empty parts have nothing to test, so
        /// "" or "A..B" passes.
        /// </summary>
        private static bool IsValidName(string name)
        {
            string[] parts = name.Split(new[] { '.' });
            for (int i = 0; i < parts.Length; i++)
            {
                for (int j = 0; j < parts[i].Length; j++)
                {
                    char c = parts[i][j];
                    if ((c < '\u0041' || c > '\u005a') && (c < '\u0061' || c > '\u007a') && (c < '0' || c > '9'))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The token counts as standalone when it starts at index 0 or follows one of three
        /// separator strings, and the character after it is one of the same three. That following
        /// character must lie before the last position of the code, so a token followed by at most
        /// one character is never standalone.
        /// </summary>
        private static bool IsStandaloneToken(int index, int length, string code)
        {
            int before = index - 1;
            int after = index + length;
            bool separatedBefore = index == 0;
            if (!separatedBefore && before >= 0)
            {
                if (code.Substring(before, 1) == EHC.H(25023))
                {
                    separatedBefore = true;
                }
                else if (code.Substring(before, 1) == EHC.H(153369))
                {
                    separatedBefore = true;
                }
                else if (code.Substring(before, 1) == EHC.H(56697))
                {
                    separatedBefore = true;
                }
            }
            if (!separatedBefore)
            {
                return false;
            }
            bool separatedAfter = false;
            if (after > 0 && after < code.Length - 1)
            {
                if (code.Substring(after, 1) == EHC.H(25023))
                {
                    separatedAfter = true;
                }
                else if (code.Substring(after, 1) == EHC.H(153369))
                {
                    separatedAfter = true;
                }
                else if (code.Substring(after, 1) == EHC.H(56697))
                {
                    separatedAfter = true;
                }
            }
            return separatedAfter;
        }
        
        /// <summary>
        /// Builds the header that ConvertScript prepends. The name list starts with EHC.H(153462),
        /// gains the defaults when a collected name begins with the first or last default, and then
        /// takes each new collected name. It drops names with any of five prefixes, sorts, and
        /// writes each name on its own line between EHC.H(153937) and FindNextImport's closing
        /// string. Two fixed lines come first, each prefixed with EHC.H(153620) when defaults are
        /// in use. RemoveLegacyHeader's end marker closes the header.
        /// </summary>
        private string BuildHeader(List<ImportStatement> imports)
        {
            bool usesDefaultImports = false;
            foreach (ImportStatement import in imports)
            {
                if (import.Name.IndexOf(EHC.H(153372), 0, StringComparison.Ordinal) == 0 || import.Name.IndexOf(EHC.H(153401), 0, StringComparison.Ordinal) == 0)
                {
                    usesDefaultImports = true;
                    break;
                }
            }

            List<string> list = new List<string>();
            list.Add(EHC.H(153462));
            if (usesDefaultImports)
            {
                list.AddRange(this.defaultImports);
            }
            
            foreach (ImportStatement import in imports)
            {
                bool isNew = true;
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] == import.Name)
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    list.Add(import.Name);
                }
            }
            // Walking backwards keeps RemoveAt from shifting entries that have not been checked
            // yet.
            for (int k = list.Count - 1; k >= 0; k--)
            {
                if (list[k].IndexOf(EHC.H(153475), 0, StringComparison.Ordinal) == 0 || list[k].IndexOf(EHC.H(153494), 0, StringComparison.Ordinal) == 0 || list[k].IndexOf(EHC.H(153535), 0, StringComparison.Ordinal) == 0 || list[k].IndexOf(EHC.H(153560), 0, StringComparison.Ordinal) == 0 || list[k].IndexOf(EHC.H(98260), 0, StringComparison.Ordinal) == 0)
                {
                    list.RemoveAt(k);
                }
            }
            // The list is sorted with the default string comparer, so the order is
            // culture-sensitive, not ordinal.
            list.Sort();
            string text = EHC.H(153591) + Environment.NewLine;
            text = text + (usesDefaultImports ? EHC.H(153620) : "") + EHC.H(153627) + Environment.NewLine;
            text = text + (usesDefaultImports ? EHC.H(153620) : "") + EHC.H(153763) + Environment.NewLine;
            foreach (string name in list)
            {
                text = text + EHC.H(153937) + name + EHC.H(12354) + Environment.NewLine;
            }
            text = text + EHC.H(153322) + Environment.NewLine;
            text += Environment.NewLine;
            return text;
        }
        
        /// <summary>
        /// Holds one statement found in a script: its position, length and text, plus the name
        /// taken from that text. ConvertScript uses Index and Length to cut the statement out.
        /// </summary>
        private struct ImportStatement
        {
            public int Index;
            
            public int Length;
            
            public string Value;
            
            public string Name;
        }
    }
}
