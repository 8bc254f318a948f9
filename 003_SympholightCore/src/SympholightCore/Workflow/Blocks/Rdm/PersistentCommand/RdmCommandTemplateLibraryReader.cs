/*
 * Loads RDM command template libraries from XML files into objects. ImportTemplateLibraries first
 * copies each *.xml file from the program-data folder into the per-user folder when the user
 * folder has no file of that name, then deserializes every *.xml file in the user folder. Each
 * file is validated during deserialization against an XSD embedded in the assembly. A file that
 * fails to load adds null to the result instead of throwing. Both folders are resolved once in the
 * constructor from the same relative location, so copied files keep their names.
 */
namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.RdmCommand;
    using log4net;

    /// <summary>
    /// Reads an RDM Command Template Library.
    /// </summary>
    public class RdmCommandTemplateLibraryReader : IRdmCommandTemplateLibraryReader
    {
        #region Fields
        private readonly string programDataPath;
        private readonly string currentUserPath;
        private readonly ILog log;
        /// <summary>
        /// The same pattern limits both which files are copied and which files are imported.
        /// </summary>
        private readonly string filenameFilter = "*.xml";
        private readonly string hardcodedLibraryLocation = "Design Time Data\\RdmCommand";
        #endregion Fields

        /// <summary>
        /// Initializes the <see cref="RdmCommandTemplateLibraryReader"/> class.
        /// </summary>
        /// <param name="pathHelper">The path helper.</param>
        /// <exception cref="System.ArgumentNullException">pathHelper cannot be null.</exception>
        public RdmCommandTemplateLibraryReader(IPathHelper pathHelper)
        {
            if (pathHelper == null)
            {
                throw new ArgumentNullException("pathHelper");
            }

            this.log = LogManager.GetLogger(Constants.UsageLoggerName, "RdmCommandTemplateLibraryReader");
            // Both paths share one relative subfolder, under user app data and under program data,
            // so a file name in one maps directly to the same name in the other.
            this.currentUserPath = pathHelper.GetPath(
                RootPathKind.UserAppdata,
                VersionedPath.VersionedPath,
                this.hardcodedLibraryLocation);

            this.programDataPath = pathHelper.GetPath(
                RootPathKind.Programdata,
                VersionedPath.VersionedPath,
                this.hardcodedLibraryLocation);
        }

        #region Private methods
        /// <summary>
        /// The user folder is created only when the program-data folder exists. Existing user files
        /// are never overwritten, so edits made in the user copy survive later calls.
        /// </summary>
        private void CopyConfigurationsIfMissing()
        {
            try
            {
                if (Directory.Exists(this.programDataPath))
                {
                    if (!Directory.Exists(this.currentUserPath))
                    {
                        Directory.CreateDirectory(this.currentUserPath);
                    }

                    foreach (string templateLibraryFile in Directory.EnumerateFiles(this.programDataPath, this.filenameFilter))
                    {
                        string filename = Path.GetFileName(templateLibraryFile);
                        // The copy is skipped if the user folder already holds a file with this
                        // name, even when its contents differ from the program-data file.
                        if (!string.IsNullOrEmpty(filename) &&
                            !File.Exists(Path.Combine(this.currentUserPath, filename)))
                        {
                            File.Copy(templateLibraryFile, Path.Combine(this.currentUserPath, filename));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining copies and is only logged. Files copied before
                // the failure stay in place, and importing still goes ahead.
                this.log.Error("An error occurred while copying the Rdm Command Template Libraries to the User AppData directory.", ex);
            }
        }

        private IRdmCommandTemplateLibrary ImportTemplateLibrary(string filepath)
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            Assembly thisExe = Assembly.GetExecutingAssembly();

            // If the resource stream is null, no schema is added and the schema set stays empty.
            using (System.IO.Stream file1 = thisExe.GetManifestResourceStream("SympholightCore.Xsd.RdmCommandTemplateLibrary.v1.1.0.0.xsd"))
            {
                if (null != file1)
                {
                    // OnSchemaValidate receives only the messages raised while the schema itself
                    // is read. The reader settings below set no handler of their own.
                    XmlSchema schema = XmlSchema.Read(file1, this.OnSchemaValidate);
                    schemaSet.Add(schema);
                }
            }

            // ProcessIdentityConstraints enforces any key and uniqueness rules in the schema.
            // CheckCharacters = false lets characters outside the XML range through instead of
            // failing the read.
            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
            {
                CheckCharacters = false,
                ValidationType = System.Xml.ValidationType.Schema,
                Schemas = schemaSet,
                ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
                                      | XmlSchemaValidationFlags.ProcessIdentityConstraints
            };

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(RdmCommandTemplateLibrary));
                // FileShare.ReadWrite lets the file be opened even while another process has it
                // open for writing.
                using (FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (System.Xml.XmlReader myXmlReader = XmlReader.Create(fileStream, xmlReaderSettings))
                    {
#pragma warning disable S5773 // Types allowed to be deserialized should be restricted - Inputs are controlled
                        return (RdmCommandTemplateLibrary)xs.Deserialize(myXmlReader);
#pragma warning restore S5773 // Types allowed to be deserialized should be restricted
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from opening, validating or deserializing all end here. Deserialize
                // wraps reader errors in an outer exception, which is why the inner message is
                // logged as well.
                this.log.Error("Schema has failed validation for file " + filepath + "." + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException?.Message + Environment.NewLine);

                // Squash the exception.
                return null;
            }
        }

        /// <summary>
        /// Warnings and errors are only logged and never thrown, so schema loading continues after
        /// them.
        /// </summary>
        private void OnSchemaValidate(object sender, ValidationEventArgs e)
        {
            // When adding a schema to the settings, we unfortunatly have no other choice than passing an event handler ourselves to trap validation warnings!
            // These would otherwise throw exceptions and crash the service.
            if (e.Severity == XmlSeverityType.Warning)
            {
                // A simple warning
                string logWarning = "RdmCommandTemplateLibrary schema validation encountered a warning: " + e.Message;
                this.log.Warn(logWarning);
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                // Severity is Error. Something went really wrong with the schema validation .
                string logError = "RdmCommandTemplateLibrary schema validation encountered an error: " + e.Message;
                this.log.Error(logError);
            }
        }
        #endregion Private methods
        #region Public methods
        /// <summary>
        /// Loads all RDM Command Template Libraries from storage into memory.
        /// </summary>
        /// <returns>The loaded template libraries.</returns>
        public IList<IRdmCommandTemplateLibrary> ImportTemplateLibraries()
        {
            // Copying runs first, so library files newly placed in program data are imported on
            // this call.
            this.CopyConfigurationsIfMissing();
            List<IRdmCommandTemplateLibrary> templateLibraries = new List<IRdmCommandTemplateLibrary>();
            if (Directory.Exists(this.currentUserPath))
            {
                List<string> templateLibraryFiles = new List<string>(Directory.EnumerateFiles(this.currentUserPath, this.filenameFilter));
                foreach (string templateLibraryFile in templateLibraryFiles)
                {
                    // A file that fails gives a null entry. The list therefore has one entry per
                    // matching file, and callers must tolerate nulls.
                    templateLibraries.Add(this.ImportTemplateLibrary(templateLibraryFile));
                }
            }

            // The list is empty when the user folder does not exist, for example when program data
            // had no folder to copy from.
            return templateLibraries;
        }
        #endregion Public methods
    }
}
