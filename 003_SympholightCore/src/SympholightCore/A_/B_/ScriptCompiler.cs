/*
 * Compiles script sources into an assembly with CodeDom. Besides the caller's assembly, it
 * references a fixed set of libraries and any extra assemblies supplied by a provider resolved
 * through IoC. The first Compile overload writes the output to a file without debug information,
 * and the second does the actual work. On any failure it logs the error, returns null, and reports
 * the system temp path. GetScriptIndex reads the numeric index out of a script file name.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using Torverex.Base;
using Torverex.Contracts.Internal.Scripting;
using A;
using log4net;

namespace SympholightCore.A_.B_
{
    internal static class ScriptCompiler
    {
        /// <summary>
        /// Computed on the first compile and reused afterwards.
        /// </summary>
        private static string scriptingAssemblyPath;
        private static readonly ILog Log = LogManager.GetLogger(EHC.H(1108), EHC.H(98260));

        public static CompilerResults Compile(Assembly referencedAssembly, string[] sources, string outputAssembly, out string tempDirectory)
        {
            CompilerParameters parameters = new CompilerParameters { GenerateInMemory = false, IncludeDebugInformation = false, OutputAssembly = outputAssembly };
            return Compile(referencedAssembly, sources, out tempDirectory, parameters);
        }

        public static CompilerResults Compile(Assembly referencedAssembly, string[] sources, out string tempDirectory, CompilerParameters parameters)
        {
            TempFileCollection tempFiles = new TempFileCollection(Path.GetTempPath(), false);
            try
            {
                if (string.IsNullOrEmpty(scriptingAssemblyPath))
                {
                    // Combines the executing assembly's directory with a fixed file name.
                    scriptingAssemblyPath = Path.Combine(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar)), EHC.H(168205));
                }
                using (CodeDomProvider provider = CodeDomProvider.CreateProvider(EHC.H(157610)))
                {
                    parameters.ReferencedAssemblies.Add(EHC.H(157639));
                    // On Unix, the scripting assembly found beside the executing assembly isn't
                    // referenced.
                    if (Environment.OSVersion.Platform != PlatformID.Unix)
                    {
                        parameters.ReferencedAssemblies.Add(scriptingAssemblyPath);
                    }
                    parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Scripting.Compatibility.HdrIntensity)).Location);
                    parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.MelleVio.Api.torverex)).Location);
                    parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Contracts.Content.ISequence)).Location);
                    parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Content.Model.RuntimeContent)).Location);
                    parameters.ReferencedAssemblies.AddRange(IoC.Get<IAdditionalScriptingAssembliesCollectionProvider>().ReferencedAssemblyFileNames.ToArray());
                    parameters.TempFiles = tempFiles;
                    // The out value is assigned before compiling, because the catch below assigns
                    // it too.
                    tempDirectory = tempFiles.BasePath;
                    if (referencedAssembly != null)
                    {
                        parameters.ReferencedAssemblies.Add(referencedAssembly.Location);
                    }
                    return provider.CompileAssemblyFromSource(parameters, sources);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from creating the provider or resolving the IoC
                // service, gives null and the plain temp path.
                Log.Error(EHC.H(168244), ex);
                tempDirectory = Path.GetTempPath();
                return null;
            }
            finally
            {
                // Temporary files are deleted on both the success and the failure path.
                tempFiles.Delete();
            }
        }

        /// <summary>
        /// Returns the number between the prefix plus one separator character and the last three
        /// characters, or -1. For example, prefix "Script" and "Script_12.cs" give suffix "12.cs",
        /// which becomes "12" and then 12. An empty prefix, a name not longer than the prefix plus
        /// one, a different start, a suffix shorter than three characters, or a non-numeric part
        /// all give -1.
        /// </summary>
        public static int GetScriptIndex(string prefix, string fileName)
        {
            if (prefix.Length == 0 || fileName.Length <= prefix.Length + 1)
            {
                return -1;
            }
            if (!fileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }
            string suffix = fileName.Substring(prefix.Length + 1);
            try
            {
                return Convert.ToInt32(suffix.Remove(suffix.Length - 3, 3));
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
