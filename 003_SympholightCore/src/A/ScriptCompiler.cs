/*
 * Compiles script source strings into an assembly file through a CodeDom provider. The overload
 * taking an output path builds on-disk, non-debug parameters and passes them to the general
 * overload. That overload adds the references: host assemblies found by type, file names supplied
 * through the IoC container, and an optional caller assembly. The scripting assembly path is
 * cached in static state the first time it is needed. A helper reads a numeric suffix from file
 * names.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace A
{
	internal static class ScriptCompiler
	{
		/// <summary>
		/// Set once, built from the executing assembly's directory, and reused on later calls.
		/// </summary>
		private static string scriptingAssemblyPath;
		private static readonly ILog log = LogManager.GetLogger(OPS.K(5983), OPS.K(87246));

		public static CompilerResults Compile(Assembly additionalAssembly, string[] sources, string outputAssembly, out string tempPath)
		{
			CompilerParameters parameters = new CompilerParameters
			{
				GenerateInMemory = false,
				IncludeDebugInformation = false,
				OutputAssembly = outputAssembly
			};
			return Compile(additionalAssembly, sources, out tempPath, parameters);
		}

		public static CompilerResults Compile(Assembly additionalAssembly, string[] sources, out string tempPath, CompilerParameters parameters)
		{
			// These temp files are deleted in the finally block whether compiling succeeds or
			// throws, so the returned tempPath names a base path whose files are gone.
			TempFileCollection tempFiles = new TempFileCollection(Path.GetTempPath(), false);
			try
			{
				if (string.IsNullOrEmpty(scriptingAssemblyPath))
				{
					scriptingAssemblyPath = Path.Combine(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar)), OPS.K(170477));
				}
				using (CodeDomProvider provider = CodeDomProvider.CreateProvider(OPS.K(170516)))
				{
					parameters.ReferencedAssemblies.Add(OPS.K(170529));
					// On Unix platforms the cached scripting assembly path is not referenced.
					if (Environment.OSVersion.Platform != PlatformID.Unix)
					{
						parameters.ReferencedAssemblies.Add(scriptingAssemblyPath);
					}
					parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Scripting.Compatibility.HdrIntensity)).Location);
					parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.MelleVio.Api.torverex)).Location);
					parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Contracts.Content.ISequence)).Location);
					parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Torverex.Content.Model.RuntimeContent)).Location);
					parameters.ReferencedAssemblies.AddRange(Torverex.Base.IoC.Get<Torverex.Contracts.Internal.Scripting.IAdditionalScriptingAssembliesCollectionProvider>().ReferencedAssemblyFileNames.ToArray());
					parameters.TempFiles = tempFiles;
					tempPath = tempFiles.BasePath;
					if (additionalAssembly != null)
					{
						parameters.ReferencedAssemblies.Add(additionalAssembly.Location);
					}
					CompilerResults results = provider.CompileAssemblyFromSource(parameters, sources);
					return results;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including IoC resolution, is logged and returns null with tempPath
				// set to the system temp directory, so callers must check for null.
				log.Error(OPS.K(170550), ex);
				tempPath = Path.GetTempPath();
				return null;
			}
			finally
			{
				tempFiles.Delete();
			}
		}

		public static int ParseNumberSuffix(string prefix, string fileName)
		{
			// For example, prefix "scene" and "scene_12.cs" skip one separator character after the
			// prefix, leaving "12.cs". Dropping its last three characters gives "12", which parses
			// to 12.
			if (prefix.Length == 0 || fileName.Length <= prefix.Length + 1)
			{
				return -1;
			}
			if (!fileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				return -1;
			}
			string rest = fileName.Substring(prefix.Length + 1);
			try
			{
				string digits = rest.Remove(rest.Length - 3, 3);
				int number = Convert.ToInt32(digits);
				return number;
			}
			catch (Exception)
			{
				// A remainder shorter than three characters or a non-numeric remainder ends here
				// with -1.
				return -1;
			}
		}
	}
}
