namespace SympholightCore.Scripting.Management
{
    #region

    using System;
    using System.Collections.Generic;
    using System.IO;
    
    using Torverex.Contracts.Internal.Scripting;

    #endregion

    /// <summary>
    /// Provides scripting assemblies.
    /// </summary>
    public class AdditionalScriptingAssembliesCollectionProviderUnix : IAdditionalScriptingAssembliesCollectionProvider
    {
        #region Static Fields

        private static log4net.ILog log;

        #endregion

        #region Fields

        private readonly IReadOnlyCollection<string> referencedAssemblyNames;

        private readonly IReadOnlyCollection<string> referencedAssemblyFileNames;

        #endregion

        public AdditionalScriptingAssembliesCollectionProviderUnix()
        {
            // Same as the other provider but reads the Mono list; one name per line, blank lines
            // kept.
            this.referencedAssemblyNames = LoadReferencedAssemblyNames().AsReadOnly();

            var runtimeAssemblyFileNames = new List<string>(this.ReferencedAssemblyNames.Count);
            foreach (string assemblyName in this.ReferencedAssemblyNames)
            {
                string[] components = assemblyName.Split(',');
                // The part before the first comma gives the file name: "System.Xml, Version=..."
                // and "System.Xml" both become "System.Xml.dll"; blank lines are skipped.
                if (!string.IsNullOrWhiteSpace(components[0]))
                {
                    runtimeAssemblyFileNames.Add(components[0] + ".dll");
                }
            }

            this.referencedAssemblyFileNames = runtimeAssemblyFileNames.AsReadOnly();
        }

        private static log4net.ILog Log
        {
            get
            {
                // Created on first use; a race may fetch the same logger twice without harm.
                return log ?? (log = log4net.LogManager.GetLogger("LogRepository", "Scripting"));
            }
        }

        /// <summary>
        /// Gets the additional scripting assembly names. Contains names as returned by the Assembly.FullName property so it may contain version and public key info.
        /// </summary>
        /// <value>Names of additional scripting assemblies.</value>
        public IReadOnlyCollection<string> ReferencedAssemblyNames
        {
            get
            {
                return this.referencedAssemblyNames;
            }
        }

        public IReadOnlyCollection<string> ReferencedAssemblyFileNames
        {
            get
            {
                return this.referencedAssemblyFileNames;
            }
        }

        private static List<string> LoadReferencedAssemblyNames()
        {
            List<string> names = new List<string>();

            using (StringReader sr = new StringReader(SympholightCore.Properties.Resources.ScriptingAssembliesMono))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    names.Add(line);
                }
            }

            Log.Info("Using scripting assemblies from bundled list.");
            return names;
        }
    }
}
