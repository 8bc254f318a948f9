/*
 * Restores a script model from its persistent form, unpacking script sources and a previously
 * built script assembly from base64-encoded zip archives. LoadFromPersistentModel accepts only the
 * latest persistent version. For each script it maps the script's name to its id and extracts the
 * source entry named after that id. It then extracts the first loadable dll from the assembly
 * archive into the temp folder and loads it. The name map, the assembly and the sources go to the
 * ScriptModel given at construction in one SetModelContent call, while incremental updates always
 * return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.MelleVio;
using Ionic.Zip;
using SympholightCore.ShowManagement.Persistence.ScriptModel;

namespace SympholightCore.Scripting.Model
{
    public sealed class
        PersistentScriptModelReader :
            IPersistentModelReader
    {
        #region Ctors

        public PersistentScriptModelReader(ScriptModel scriptModel)
        {
            m_ScriptModel = scriptModel;
        }

        #endregion

        #region IPersistentModelReader Members

        public Type GetPersistentModelType()
        {
            return typeof(PersistentScriptModel);
        }

        public Type GetEditableModelType()
        {
            return typeof(ScriptModel);
        }

        public int GetPersistentModelVersion()
        {
            // This is the only version LoadFromPersistentModel will accept.
            return PERSISTENT_MODEL_LATEST_VERSION;
        }

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            if ((persistentModel as PersistentScriptModel) == null ||
                persistentModel.Version != PERSISTENT_MODEL_LATEST_VERSION)
            {
                return false;
            }

            var psm = (PersistentScriptModel) persistentModel;
            var scrName2GuidDic = new Dictionary<string, Guid>();
            Assembly loadedAssembly = null;
            Dictionary<Guid, string> scriptContents = new Dictionary<Guid, string>();

            //buildScripts
            if (psm.Scripts.Count > 0)
            {
                foreach (var persistentScript in psm.Scripts)
                {
                    // When two scripts share a name, the first one's id is kept, but every script
                    // still gets its source read below.
                    if (!scrName2GuidDic.ContainsKey(persistentScript.Name))
                    {
                        scrName2GuidDic.Add(persistentScript.Name, persistentScript.ID);
                    }

                    string source = string.Empty;

                    // Each script carries its own zip, in which the matching entry is named by the
                    // script's id with a .cs extension.
                    var zippedBytes = Base64.Decode(persistentScript.Code);
                    using (var ms = new MemoryStream(zippedBytes))
                    {
                        using (var zipFile = ZipFile.Read(ms))
                        {
                            foreach (var ZCsFile in zipFile.Entries)
                            {
                                // Replace strips every .cs in the name before parsing, and entries
                                // whose remaining name is not a Guid are skipped.
                                if (Guid.TryParse(ZCsFile.FileName.Replace(".cs", string.Empty), out Guid zipID))
                                {
                                    if (zipID == persistentScript.ID)
                                    {
                                        using (var csms = new MemoryStream())
                                        {
                                            ZCsFile.Extract(csms);
                                            // Bytes are decoded as UTF-8. If no entry matches, the
                                            // source stays empty and the script is still recorded.
                                            source = Encoding.UTF8.GetString(csms.ToArray());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    scriptContents.Add(persistentScript.ID, source);
                }
            }

            // compiledScripts:
            if (!string.IsNullOrEmpty(psm.ScriptAssembly))
            {
                var zippedBytes = Base64.Decode(psm.ScriptAssembly);
                using (var ms = new MemoryStream(zippedBytes))
                {
                    using (var zipFile = ZipFile.Read(ms))
                    {
                        foreach (var zippedFile in zipFile.Entries)
                        {
                            // Only entries ending in lowercase .dll, compared ordinally, are
                            // considered.
                            if (zippedFile.FileName.EndsWith(@".dll", StringComparison.Ordinal))
                            {
                                var tempPath = Path.GetTempPath();
                                var tempRoot = Path.GetFullPath(tempPath);
                                // The root gets a trailing separator so that the prefix test below
                                // rejects sibling folders whose names merely start with the temp
                                // folder's name.
                                if (!tempRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                                {
                                    tempRoot += Path.DirectorySeparatorChar;
                                }

                                string targetPath;
                                try
                                {
                                    // The entry name is resolved against the temp root, and names
                                    // that fail to resolve are skipped.
                                    targetPath = Path.GetFullPath(Path.Combine(tempRoot, zippedFile.FileName));
                                }
                                catch (Exception)
                                {
                                    continue;
                                }

                                // Entries that resolve outside the temp folder, for example
                                // through .. segments, are skipped.
                                if (!targetPath.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                // An existing file at the target is kept rather than overwritten,
                                // and that file is then the one loaded.
                                zippedFile.Extract(tempPath, ExtractExistingFileAction.DoNotOverwrite);
                                try
                                {
                                    // The first dll that loads ends the search, and a failing load
                                    // moves on to the next entry. If none loads, the assembly
                                    // passed on stays null.
                                    loadedAssembly = Assembly.LoadFile(targetPath);
                                    break;
                                }
                                catch (Exception)
                                {
                                    //We cannot instantiate/load a previous compiled Script assembly.
                                }
                            }
                        }
                    }
                }
            }

            //setModelContent:
            m_ScriptModel.SetModelContent(scrName2GuidDic, loadedAssembly, scriptContents);
            return true;
        }

        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // Incremental updates are not supported, so callers always get false.
            return false;
        }

        #endregion

        #region Structures

        #region

        /// <summary>
        /// Version 2 is the only persistent version this reader loads.
        /// </summary>
        private static int PERSISTENT_MODEL_LATEST_VERSION = 2;


        #endregion

        #endregion

        #region Data

        #region

        private readonly ScriptModel m_ScriptModel;

        #endregion

        #endregion
    }
}
