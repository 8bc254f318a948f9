namespace SympholightCore.Scripting.Model
{
    #region

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Torverex.Contracts.Internal.ShowManagement.Persistence;
    using Torverex.Devices.Contracts.Internal;

    using SympholightCore.ShowManagement.Persistence.ScriptModel;

    using Ionic.Zip;

    #endregion

    /// <summary>
    ///   Class to write the scripting editable model values to a <see cref="PersistentScriptModel" />.
    /// </summary>
    public sealed class PersistentScriptModelWriter : IPersistentModelWriter
    {
        #region Fields

        /// <summary>
        ///   The editable script model.
        /// </summary>
        private readonly ScriptModel scriptModel;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="PersistentScriptModelWriter" /> class.
        /// </summary>
        /// <param name="scriptModel"> The editable script model. </param>
        public PersistentScriptModelWriter(ScriptModel scriptModel)
        {
            // The model is read at save time, not here, so scripts added later are still written
            // out.
            this.scriptModel = scriptModel;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the editable model type this writer reads from.
        /// </summary>
        public Type GetEditableModelType()
        {
            return typeof(ScriptModel);
        }

        /// <summary>
        ///   Gets the type of the persistent model that this writer is saving data to.
        /// </summary>
        /// <returns> The persistent model's type. </returns>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentScriptModel);
        }

        /// <summary>
        ///   Gets the model version.
        /// </summary>
        /// <returns> The model version. </returns>
        public int GetPersistentModelVersion()
        {
            // Version written into every saved model; raise it when the persisted layout changes
            // so readers can tell old data apart.
            return 2;
        }

        /// <summary>
        ///   Saves the editable model data to the model.
        /// </summary>
        /// <returns> The <see cref="IPersistentModel" />. </returns>
        public IPersistentModel SaveToPersistentModel()
        {
            // Each part is built independently: a script that fails to pack leaves no script list,
            // and null is returned so that the show file manager fails the save; a failed library
            // pack leaves ScriptAssembly null rather than failing the whole save.
            PersistentScriptModel model = new PersistentScriptModel { Version = this.GetPersistentModelVersion(), Scripts = this.GetScriptList(), ScriptAssembly = this.GetScriptingAssemblyString() };
            return model.Scripts != null ? model : null;
        }

        #endregion
        #region Methods

        /// <summary>
        ///   Gets a list of scripts to write to a persistent model.
        /// </summary>
        /// <returns> The list of persistent scripts, or null if a script could not be packed. </returns>
        private List<PersistentScriptModelScript> GetScriptList()
        {
            List<PersistentScriptModelScript> scripts = new List<PersistentScriptModelScript>();
            foreach (Script script in scriptModel.Scripts)
            {
                // Any failure for one script ends the list with null, so the script is not lost
                // from the saved show without an error.
                try
                {
                    PersistentScriptModelScript persistentScriptModelScript = new PersistentScriptModelScript();
                    persistentScriptModelScript.ID = script.Id;
                    persistentScriptModelScript.Name = script.ClassName;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (var zip = new ZipFile())
                        {
                            var streams = new List<Stream>();
                            //save user additions to script:
                            script.Save();
                            var data = script.Code;
                            
                            // Add a file from memory
                            MemoryStream mem = new MemoryStream();
                            streams.Add(mem);
                            // Code is stored as UTF-8 text; a null Code would throw here and fail
                            // the save.
                            var bytes = Encoding.UTF8.GetBytes(data);
                            mem.Write(bytes, 0, bytes.Length);
                            // Rewind so the zip reads the entry from the start; without it the
                            // entry would be empty.
                            mem.Seek(0, SeekOrigin.Begin);
                            zip.AddEntry(script.Id.ToString() + ".cs", mem);

                            //save the zip to memory:
                            zip.Save(ms);
                            ms.Seek(0, SeekOrigin.Begin);

                            //Dispose Streams
                            foreach (var stream in streams)
                            {
                                stream.Dispose();
                            }
                        }
                        // Encoded after the zip is disposed; the memory stream still holds the
                        // full archive at this point.
                        persistentScriptModelScript.Code = Convert.ToBase64String(ms.ToArray());

                        scripts.Add(persistentScriptModelScript);
                    }

                }
                catch (Exception)
                {
                    return null;
                }
            }

            return scripts;
        }

        /// <summary>
        /// Packs the compiled script library file into a base64 zip with one entry named after the
        /// file; with no library, an empty zip is still encoded.
        /// </summary>
        private string GetScriptingAssemblyString()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var zip = new ZipFile())
                    {
                        var streams = new List<Stream>();
                        
                        // A library loaded from bytes has an empty Location, which is not null, so
                        // the FileStream below throws and the method returns null.
                        if (scriptModel?.ShowScriptsAssembly?.Location != null)
                        {
                            // ReadWrite sharing lets the file be read while another handle has it
                            // open for writing.
                            FileStream fs = new FileStream(scriptModel.ShowScriptsAssembly.Location, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            streams.Add(fs);

                            var fileInfo = new FileInfo(scriptModel.ShowScriptsAssembly.Location);
                            zip.AddEntry(fileInfo.Name, fs);
                        }

                        //save the zip to memory:
                        zip.Save(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        
                        foreach (var stream in streams)
                        {
                            stream.Dispose();
                        }
                    }

                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception)
            {
                // Any read or zip failure yields null rather than failing the whole save.
                return null;
            }
        }
        
        #endregion
    }
}
