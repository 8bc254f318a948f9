/*
 * Runs an external importer executable that clones the shared plugin library folder into the user
 * library file, and returns the importer's process exit code as an ExitCode. On non-Windows
 * platforms it returns Skipped without starting anything. It returns Error when the executable is
 * missing or no process starts. Otherwise it blocks until the importer exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using SympholightCore.AppConfiguration;
using Torverex.Contracts.Internal;

namespace Sympholight
{
	public static class LibraryMerger
	{
		#region Methods

		/// <summary>
		/// Creates the user library folder if it is absent before starting the importer.
		/// </summary>
		public static ExitCode ImportLasLibrary(IPathHelper pathHelper)
		{
			if (pathHelper == null)
			{
				throw new ArgumentNullException(nameof(pathHelper));
			}

			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return ExitCode.Skipped;
			}

			var libraryFolder = pathHelper.GetPath(RootPathKind.UserFolder, VersionedPath.Library);
			if (!Directory.Exists(libraryFolder))
			{
				Directory.CreateDirectory(libraryFolder);
			}

			// The importer is looked up in a subfolder next to the entry assembly; an empty string
			// is used when there is no directory.
			var toolsFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? "";
			var importerPath = Path.Combine(toolsFolder, "Library_Import_Generator\\Library Import Generator V2.1.0.exe");

			if (!File.Exists(importerPath))
			{
				return ExitCode.Error;
			}

			var targetFile = Path.Combine(libraryFolder, "Library_Import_Generator\\User Library.lib");
			var sourceFolder = pathHelper.GetPath(RootPathKind.SharedPluginData, VersionedPath.Library, "Library_Import_Generator");

			// Arguments are "clone", then the target file, then the source folder, each quoted so
			// that paths with spaces stay single arguments.
			var appHandle = Process.Start(importerPath, $"clone \"{targetFile}\" \"{sourceFolder}\"");
			if (appHandle == null)
			{
				return ExitCode.Error;
			}

			appHandle.WaitForExit();
			var exitCode = appHandle.ExitCode;
			// The cast maps codes 0 to 3 to Ok, Canceled, Error and Skipped; any other value is
			// kept as an unnamed enum value.
			return (ExitCode)exitCode;
		}

		#endregion Methods

		#region Enums

		public enum ExitCode
		{
			Ok = 0,
			Canceled = 1,
			Error = 2,
			Skipped = 3,
			// the further outcomes the start reports (SympholightWpfFrontend.PrepareInitialize)
			NoLASLibrary = 4,
			NotAuthorized = 5,
			NoCapturesFolder = 6
		}

		#endregion Enums
	}
}
