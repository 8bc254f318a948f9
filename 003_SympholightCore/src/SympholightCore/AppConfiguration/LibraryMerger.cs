/*
 * Runs an external merger.dll found beside the entry assembly to combine a per-user
 * Busy_Bee_BB1Light.la1 file with the standard merged library, and returns the tool's exit code as
 * an ExitCode. It does this only on Windows, creating the local library folder first, and blocks
 * the caller until the tool exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Torverex.Contracts.Internal;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Helper class for the merger.dll which merges the native renderer Busy Bee BB1Light.la1 with the standard libraries.
    /// </summary>
    public static class LibraryMerger
    {
        public static ExitCode ImportLasLibrary(IPathHelper pathHelper)
        {
            if (pathHelper == null)
            {
                throw new ArgumentNullException(nameof(pathHelper));
            }

            // Skip library import on UNIX
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return ExitCode.Ok;
            }
            
            string localLibraryDirPath = pathHelper.GetPath(RootPathKind.LocalApplicationData, VersionedPath.LasLibrary, new string[0]);
            if (!Directory.Exists(localLibraryDirPath))
            {
                Directory.CreateDirectory(localLibraryDirPath);
            }

            // If the entry assembly's directory comes back null, the empty fallback turns this
            // into the bare name merger.dll, which is resolved against the current directory.
            string mergerFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? "", "merger.dll");
            if (!File.Exists(mergerFilePath))
            {
                return ExitCode.Error;
            }

            string libraryFilePath = pathHelper.GetPath(RootPathKind.ApplicationData, VersionedPath.LasLibrary, new []{ "StandardLibraryMerged.las" });
            string localLibraryFilePath = Path.Combine(localLibraryDirPath, "Busy_Bee_BB1Light.la1");

            // Both paths are wrapped in double quotes so that folders containing spaces still
            // reach the tool as two whole arguments.
            var mergeStatus = Process.Start(mergerFilePath, "\"" + localLibraryFilePath + "\" \"" + libraryFilePath + "\"");
            if (mergeStatus == null)
            {
                return ExitCode.Error;
            }

            // Blocks until the tool finishes; its exit code is cast directly, so 3 reads as
            // Skipped while a code outside 0 to 3 gives an unnamed ExitCode value.
            mergeStatus.WaitForExit();
            return (ExitCode)mergeStatus.ExitCode;
        }

        #region Public Types

        /// <summary>
        /// Exit codes of LAS Library Merger tool
        /// </summary>
        public enum ExitCode
        {
            Ok = 0,
            Canceled = 1,
            Error = 2,
            Skipped = 3,
        }

        #endregion
    }
}
