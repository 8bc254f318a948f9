/*
 * Upgrades a script model from version 1 to version 2. UpdateModel unpacks the Base64 zip in Data
 * and collects three things: the name-to-ID map from ScriptModel.xml, the source text of each
 * <guid>.cs entry, and an assembly extracted to the temp folder and loaded. Each source then runs
 * through CorrectLineBreaks. GetToken, NewCheckField and CheckDot find its using directives, and
 * the two BuildString overloads cut them out, turn them into a comment header and strip any empty
 * old header. The rewritten source is zipped into a new Scripts entry, and the assembly file is
 * zipped into ScriptAssembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Ionic.Zip;
using SympholightCore.ShowManagement.Persistence.ScriptModel;
using System.Collections.ObjectModel;
using System.Xml.Linq;


namespace SympholightCore.ShowManagement.Persistence.ScriptModel.ScriptUpdaters
{
    /// <summary>
    /// Changes only a PersistentScriptModel at version 1 and leaves it at version 2 with Scripts
    /// and ScriptAssembly filled; Data is left as it was.
    /// </summary>
    class FillSourceDataScriptUpdaters : IPersistentModelUpdater
    {
        /// <summary>
        /// Extra header entries that BuildString adds only when a directive starts with
        /// System.Windows.Markup or System.Text; a script directive equal to one of them is not
        /// listed twice.
        /// </summary>
        private readonly List<string> hiddenScripts;

        /// <summary>
        /// Creates the updater with the entries that are added to the module header
        /// of a script when it needs them.
        /// </summary>
        public FillSourceDataScriptUpdaters()
        {
            this.hiddenScripts = new List<string> {
                "System.Windows.Markup",
                "SINUS_TWINKELN.cs",
                "SINUS_LAUFLICHT.cs", 
                "LICHTORGEL.cs", 
                "GRADIENT_BEELEUCHTUNG.cs",
                "DUENNE_NADEL.cs",
                "CONTOSO_LOGO.cs",
                "CONTOSO_GOOGLE.cs",
                "BINAERUHR.cs",
                "FARBWECHSLER.cs",
                "PICASSO_RANDOM_PIXEL.cs", 
                "System.Text"
            };
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentScriptModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Builds a new list on each call; version 1 is the only input this updater changes.
            return new List<int> {1}.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var prevModel = previousModel as PersistentScriptModel;
            // Any other model type or version is returned untouched, so calling the updater with
            // another model has no effect.
            if (prevModel == null || previousModel.Version != 1)
                return previousModel;


            // Stays null when the archive has no ScriptModel.xml entry, and every script name then
            // comes out empty.
            IReadOnlyDictionary<string, Guid> showScripts = null;
            
            // 1. get script assembly at temp folder, 
            Assembly scriptAssembly = null;

            // 2. extract the data section, 
            // 3. generate script archive, 
            Dictionary<Guid, string> sourceScripts = new Dictionary<Guid, string>();

            // An empty Data string skips the archive, which gives a version 2 model with no new
            // scripts and an empty ScriptAssembly.
            if (!string.IsNullOrEmpty(prevModel.Data))
            {
                var decodedData = Base64.Decode(prevModel.Data);

                using (var memStream = new MemoryStream(decodedData))
                using (var zipFile = ZipFile.Read(memStream))
                {
                    foreach (var zipEntry in zipFile.Entries)
                    {
                        // Try to get the mapping to the guid <-> name
                        if (zipEntry.FileName == "ScriptModel.xml")
                        {
                            using (var itemStream = new MemoryStream())
                            {
                                zipEntry.Extract(itemStream);
                                var systemXDoc = XElement.Parse(Encoding.UTF8.GetString(itemStream.ToArray()));
                                // Maps each element's Name attribute to its ID. A repeated or
                                // missing Name, or an ID that is not a GUID, throws here, and the
                                // exception leaves UpdateModel because this part has no catch.
                                showScripts =
                                    new ReadOnlyDictionary<string, Guid>(
                                    systemXDoc.Descendants("PersistentScriptModelScript")
                                    .ToDictionary(k => (string)k.Attribute("Name"), v => Guid.Parse((string)v.Attribute("ID"))));

                            }

                        }
                        else if (zipEntry.FileName.EndsWith(".dll", StringComparison.Ordinal))
                        {
                            var systemPath = Path.GetTempPath();
                            // Resolves the entry name against the temp folder; a name that points
                            // outside it, such as ..\x.dll, yields null, and the entry is skipped
                            // without being extracted.
                            var assemblyPath = GetPathInsideFolder(systemPath, zipEntry.FileName);
                            if (assemblyPath == null)
                                continue;
                            // DoNotOverwrite keeps an existing file of the same name, so the file
                            // loaded next may be that existing file.
                            zipEntry.Extract(systemPath, ExtractExistingFileAction.DoNotOverwrite);
                            try
                            {
                                // Load failures are swallowed and scriptAssembly keeps its earlier
                                // value; with several .dll entries, the last one that loads wins.
                                scriptAssembly = Assembly.LoadFile(assemblyPath);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            Guid guid;
                            // Entry names like <guid>.cs become keys. An entry whose name without
                            // .cs is not a GUID is ignored, and a repeated GUID overwrites the
                            // earlier source.
                            if (Guid.TryParse(zipEntry.FileName.Replace(".cs", string.Empty), out guid))
                            {
                                using (var itemStream = new MemoryStream())
                                {
                                    zipEntry.Extract(itemStream);
                                    sourceScripts[guid] = Encoding.UTF8.GetString(itemStream.ToArray());
                                }
                            }
                        }

                    }
                }
            }


            // 4. extract all sources and fill the sources into a new PersistentScriptModel
            prevModel.Version = 2;
            // Every collected source becomes one new script entry. The version is already 2 at
            // this point, so the model counts as upgraded even if every script fails below.
            foreach (var sourceScript in sourceScripts)
            {
                try
                {
                    var name = string.Empty;
                    // Reverse lookup of the script ID in the name map; a source with no matching
                    // entry gets an empty Name.
                    foreach (var item in showScripts ?? new Dictionary<string, Guid>())
                    {
                        if (item.Value == sourceScript.Key)
                        {
                            name = item.Key;
                            break;
                        } 
                    }

                    var scriptModelItem  = new PersistentScriptModelScript()
                    {
                        ID = sourceScript.Key,
                        Name = name
                    };

                    using (var memStream = new MemoryStream())
                    {
                        using (var zipFile = new ZipFile())
                        {
                            var streamList = new List<Stream>();

                            var itemStream = new MemoryStream();
                            streamList.Add(itemStream);
                            var bytes = Encoding.UTF8.GetBytes(CorrectLineBreaks(sourceScript.Value));
                            itemStream.Write(bytes, 0, bytes.Length);
                            // Write leaves the position at the end, and the zip reads the stream
                            // from its current position, so the stream is rewound before it is
                            // added.
                            itemStream.Seek(0, SeekOrigin.Begin);

                            zipFile.AddEntry(sourceScript.Key + ".cs", itemStream);
                            zipFile.Save(memStream);
                            memStream.Seek(0, SeekOrigin.Begin);

                            // The zip library reads added streams while Save runs, which is why
                            // the streams are disposed only after Save.
                            foreach (var itemToClose in streamList)
                            {
                                itemToClose.Dispose();
                            }
                        }
                        // Code becomes Base64 of a zip with one entry, <guid>.cs, holding the
                        // rewritten source.
                        scriptModelItem.Code = Convert.ToBase64String(memStream.ToArray());
                    }


                    // Any exception for one script, including one from a null Scripts list, is
                    // caught, so only that script is dropped and the rest go on.
                    prevModel.Scripts.Add(scriptModelItem);
                }
                catch (Exception ex)
                {
                }

            }
            // Cleared first, so it stays empty when no assembly was loaded or when zipping it
            // fails.
            prevModel.ScriptAssembly = string.Empty;
            if (scriptAssembly != null && scriptAssembly.Location != null)
            {
                // 5. zip the script assembly and add it to the PersistentScriptModel
                try
                {
                    using (var memStream = new MemoryStream())
                    using (var zipFile = new ZipFile())
                    {
                        var streamList = new List<Stream>();

                        // Opens the loaded assembly's file for reading with FileShare.ReadWrite,
                        // so other open handles to the file do not block it.
                        var itemStream = new FileStream(scriptAssembly.Location, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        streamList.Add(itemStream);
                        // The entry is named by the file name alone, without the temp folder path.
                        zipFile.AddEntry(new FileInfo(scriptAssembly.Location).Name, itemStream);

                        zipFile.Save(memStream);
                        memStream.Seek(0, SeekOrigin.Begin);

                        foreach (var itemToClose in streamList)
                        {
                            itemToClose.Dispose();
                        }
                        prevModel.ScriptAssembly = Convert.ToBase64String(memStream.ToArray());
                    }
                }
                catch (Exception ex)
                {
                }

            }
            // 6. return the modified PersistentScriptModel to be saved
            return prevModel;
        }

        /// <summary>
        /// Moves the using directives of a script into a generated module header
        /// in front of the remaining source text.
        /// </summary>
        /// <param name="inputText"></param>
        /// <returns></returns>
        private string CorrectLineBreaks(string inputText)
        {
            var resultList = new List<TokenResultStruct>();
            int startPosition = 0;
            // GetToken returns the index just after what it consumed, or -1 once no further
            // directive can be taken, which ends the loop.
            while (startPosition > -1)
            {
                startPosition = GetToken( inputText, resultList, startPosition);
            }

            if (resultList.Count == 0)
                return inputText;

            string remainString = inputText;
            // Removing from the last match backwards keeps the stored positions of the earlier
            // matches valid.
            for (int i = resultList.Count - 1; i >= 0; i--)
            {
                remainString = remainString.Remove(resultList[i].Pos, resultList[i].Length);
            }

            // For "using System.Linq;\nclass A {}" the directive is cut out, the header lists
            // System.Linq, an empty old header in the rest is stripped, and the rest loses its
            // leading blanks and line breaks.
            return BuildString(resultList) + BuildString(remainString).TrimStart(new[] { ' ', '\n', '\r', '\t' });
        }

        /// <summary>
        /// Removes an already existing module header from the input.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string BuildString(string input)
        {
            var start = "/**";
            var stop = "*/";
            var tok = "*/";
            try
            {
                var startpos = input.IndexOf(start, StringComparison.Ordinal);
                if (startpos < 0)
                    return input;
                var endpos = input.IndexOf(stop, startpos + start.Length + 1, StringComparison.Ordinal);
                if (endpos < 0)
                    return input;

                var between = input.Substring(startpos + start.Length, (endpos - (startpos + start.Length)));

                var trimmed = between.Trim();
                // Text between the markers means a real comment, so the input is returned
                // unchanged.
                if (trimmed.Length > 0)
                    return input;

                if (IsInQuotes(startpos, input))
                    return input;

                var cut_pos = input.IndexOf(tok, endpos + stop.Length, StringComparison.Ordinal);
                if (cut_pos < (endpos + stop.Length))
                    return input;

                if (IsInQuotes(cut_pos, input))
                    return input;

                return input.Remove(startpos, ((cut_pos + tok.Length) - startpos));
            }
            catch (Exception)
            {
                // Any exception returns the input unchanged.
                return input;
            }           
        }

        #region Check METHODS

        // returns the full path of the entry if it lies within the base folder, otherwise null
        private static string GetPathInsideFolder(string baseFolder, string entryName)
        {
            try
            {
                var basePath = Path.GetFullPath(baseFolder);
                // The trailing separator makes the prefix test match whole folder names, so
                // C:\Temp\ does not accept C:\TempX\a.dll.
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    basePath += Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
            }
            catch (Exception)
            {
                // Invalid path characters or other path errors give null, which the caller treats
                // as an entry to skip.
                return null;
            }
        }

        private static bool IsInQuotes(int pos, string input)
        {
            // Positions outside the text never count as quoted.
            if (pos < 0 || pos >= input.Length)
                return false;

            var quote = @"""";
            var tripleQuotes = @"@""";
            var quoteSign = @""""; //#34

            var breaks = new[] { '\r', '\n' };

            // Searches backward from pos for the nearest line break; when there is none, the line
            // is taken to start at index 0.
            var lastLineBreak = input.LastIndexOfAny(breaks, pos, pos);
            if (lastLineBreak < 0)
                lastLineBreak = 0;
            var distToBreak = pos - lastLineBreak;

            if (distToBreak > 0)
            {
                var lastLine = input.Substring(lastLineBreak, distToBreak);
                // Any double quote on the line before pos makes the answer true.
                if (lastLine.Contains(quote))
                    return true;
            }

            // Otherwise, a pair of double quotes before pos also gives true, unless the last @
            // followed by three quotes starts at or after that pair.
            var lastNullQuote = input.LastIndexOf(quoteSign + quoteSign, pos, pos, StringComparison.Ordinal);
            if (lastNullQuote >= 0)
            {
                var lastNullTripleQuote = input.LastIndexOf(tripleQuotes + quoteSign, pos, pos, StringComparison.Ordinal);
                if (lastNullTripleQuote < lastNullQuote)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// One using directive found in the source. Pos and Length span from the keyword through
        /// the semicolon, FullToken is that text, and Token is the namespace between them.
        /// </summary>
        private struct TokenResultStruct
        {
            public int Pos;
            public int Length;
            public string FullToken;
            public string Token;
        }

        // returns the position to continue searching from, or -1 if no further token exists
        private static int GetToken(string input, List<TokenResultStruct> resultList, int startPosition)
        {
            if (startPosition < 0 || startPosition >= input.Length)
                return -1;

            var posLower = -1;
            var start = input.IndexOf("using", startPosition, StringComparison.Ordinal);
            if (start > -1)
            {
                // validate here now! 
                if (NewCheckField(start, "using".Length, input))
                {
                    if (start < input.Length)
                    {
                        // If no semicolon follows, posLower stays -1 and the scan ends by
                        // returning -1.
                        posLower = input.IndexOf(";",start+5 , StringComparison.Ordinal);
                    }
                }
                else
                {
                    return start + "using".Length;
                }
            }

            TokenResultStruct result = new TokenResultStruct();
            if ((start > -1) && (posLower > start ))
            {
                result.Pos = start;
                result.Length = posLower + 1 - start;
                result.FullToken = input.Substring(result.Pos, result.Length);
                // Skips the five letters of using plus one separator and drops the semicolon:
                // "using System.Linq;" has Length 18 and gives System.Linq. Two spaces after using
                // leave a leading space, which CheckDot then rejects.
                result.Token = result.FullToken.Substring(6, result.FullToken.Length - 7);
                // Statements such as using (var s = ...); fail CheckDot and are not recorded, but
                // the scan still goes on after their semicolon.
                if (CheckDot(result.Token))
                    resultList.Add(result);

                return posLower+1;
            }

            return -1;
        }


        /// <summary>
        /// Accepts only ASCII letters and digits between dots, so using static, aliases such as X =
        /// Y, underscores and generic names are rejected.
        /// </summary>
        private static bool CheckDot(String input)
        {
            char[] splitChar = { '.' };
            String[] splitArray = input.Split(splitChar);
            for (int i = 0; i < splitArray.Length; i++)
            {
                for (int j = 0; j < splitArray[i].Length; j++)
                {
                    char c = splitArray[i][j];

                    // only letters and digits are allowed between the dots
                    var isCharacter = (c >= 'A' && c <= 'Z') ||
                                       (c >= 'a' && c <= 'z') ||
                                         (c >= '0' && c <= '9')
                                      ;

                    if (isCharacter == false)
                        return false;
                }
            }
            return true;
        }


        // returns true if the token is preceded by a line break, ' ', '>' or '<' and followed by ' ', '>' or '<'
        private static bool NewCheckField(int startPosition, int tokenLength, String input)
        {
            var prevPos = startPosition - 1;
            var endPos = startPosition + tokenLength;

            var validStart = startPosition == 0;
            if (!validStart && prevPos >= 0)
            {
                // A tab is not among the accepted characters, so a directive indented with a tab
                // is not recognized.
                if (input.Substring(prevPos, 1) == " " || input.Substring(prevPos, 1) == "\n" || input.Substring(prevPos, 1) == "\r")
                {
                    validStart = true;
                }
                else if (input.Substring(prevPos, 1) == ">")
                {
                    validStart = true;
                }
                else if (input.Substring(prevPos, 1) == "<")
                {
                    validStart = true;
                }
            }

            if (validStart == false)
                return false;

            var ret = false;
            // At least two characters must follow the keyword, and the first of them must be a
            // space, > or <; using followed by a line break or a tab is rejected.
            if ((endPos > 0) && (endPos < input.Length-1))
            {

                if (input.Substring(endPos, 1) == " ")
                {
                    ret = true;
                }
                else if (input.Substring(endPos, 1) == ">")
                {
                    ret = true;
                }
                else if (input.Substring(endPos, 1) == "<")
                {
                    ret = true;
                }
            }

            return ret;

        }
        #endregion

        private string BuildString(List<TokenResultStruct> input)
        {
            bool topTokenFound = false;
            foreach (var token in input)
            {
                // A directive starting with one of these two namespaces switches on the hidden
                // entries and the leading asterisks on the two title lines.
                if (token.Token.IndexOf("System.Windows.Markup", 0, StringComparison.Ordinal) == 0 ||
                    token.Token.IndexOf("System.Text", 0, StringComparison.Ordinal) == 0)
                {
                    topTokenFound = true;
                    break;
                }
            }


            // Tokens already in the list are not added again, so a directive repeated in the
            // source appears once.
            var list = new List<string>{
                "using System;"
            };

            if (topTokenFound)
                list.AddRange(this.hiddenScripts);
            
            foreach (var iter in input)
            {
                bool addToken = true;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == iter.Token)
                    {
                        addToken = false;
                        break;
                    }
                }
                if (addToken)
                   list.Add(iter.Token);
            }

            // remove all entries that need not be listed in the header
            for(int i = list.Count-1; i >= 0; i--)
            {
                // Walks backward so that RemoveAt does not shift entries not yet checked; hidden
                // entries with these prefixes are dropped as well.
                if (list[i].IndexOf("Torverex.Devices.Interfaces.Generic.Drivers", 0, StringComparison.Ordinal) == 0 ||
                    list[i].IndexOf("Torverex.Devices.Interfaces.Generic.Drivers.Vision", 0, StringComparison.Ordinal) == 0 ||
                    list[i].IndexOf("Torverex.Modbus", 0, StringComparison.Ordinal) == 0 ||
                    list[i].IndexOf("Torverex.Dali.Topology", 0, StringComparison.Ordinal) == 0 ||
                    list[i].IndexOf("ScriptModel", 0, StringComparison.Ordinal) == 0)
                {
                    list.RemoveAt(i);
                }
            }

            // List.Sort uses the default culture-sensitive string comparer, so the header order
            // can differ from ordinal order.
            list.Sort();
            var stringToReturn = "/**" + Environment.NewLine;
            stringToReturn += (topTokenFound ? " *" : "") + " Modules:" + Environment.NewLine;
            stringToReturn += (topTokenFound ? " *" : "") + " use module modulename" + Environment.NewLine;
            foreach (var token in list)
            {
                stringToReturn += " * " + token + ";" + Environment.NewLine;
            }
            stringToReturn += "*/" + Environment.NewLine + Environment.NewLine;
            return stringToReturn;
        }
    }
}
