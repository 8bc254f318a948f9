namespace SympholightCore.Scripting.Model
{
    using System.Collections.Generic;
    using System.IO;
    
    using Torverex.Contracts.Internal.Scripting;

    /// <summary>
    /// Provides scripting assemblies.
    /// </summary>
    internal class ScriptingAssembliesCollectionProvider : IAdditionalScriptingAssembliesCollectionProvider
    {
        #region Static Fields

        private static log4net.ILog log;

        #endregion

        #region Fields

        private readonly IReadOnlyCollection<string> referencedAssemblyNames;

        private readonly IReadOnlyCollection<string> referencedAssemblyFileNames;

        #endregion

        public ScriptingAssembliesCollectionProvider()
        {
            // One name per line of the bundled resource; blank lines are kept as entries.
            this.referencedAssemblyNames = LoadReferencedAssemblyNames().AsReadOnly();

            var runtimeAssemblyFileNames = new List<string>(this.ReferencedAssemblyNames.Count);
            foreach (string assemblyName in this.ReferencedAssemblyNames)
            {
                string[] components = assemblyName.Split(',');
                // The part before the first comma gives the file name: "System.Xml, Version=..."
                // and "System.Xml" both become "System.Xml.dll". Blank lines are left out.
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
                // Created on first use; a race may create it twice, which only fetches the same
                // logger again.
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

            using (StringReader sr = new StringReader(SympholightCore.Properties.Resources.ScriptingAssemblies))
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
