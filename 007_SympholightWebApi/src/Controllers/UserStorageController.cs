/*
 * Exposes one configured storage folder over HTTP: listing a folder, deleting a file or folder,
 * moving or renaming one, and creating folders. Each is addressed by a path sent in a request
 * header, relative to UserStorageDirectory. The constructor fixes that root once and builds a
 * PhysicalFileProvider on it, and listing goes only through that provider. Delete, Move and
 * CreateDirectory first run the same checks: invalid characters, "..", stripped outer separators,
 * backslashes turned into forward slashes, and rooted paths refused. They then combine the cleaned
 * path with the root for System.IO calls, and turn I/O and access failures into bad-request
 * responses.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using Torverex.Contracts;
using Torverex.License;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
    [Ensure(LicenseOptions.Development)]
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class UserStorageController : ControllerBase
    {
        /// <summary>
        /// Kept for UserStorageDirectory, which Delete, Move and CreateDirectory combine with
        /// cleaned request paths to get physical paths.
        /// </summary>
        private readonly ISympholightConfiguration _configuration;
        /// <summary>
        /// Rooted at UserStorageDirectory; resolves relative paths for listing and for the per-item
        /// deletes in Delete.
        /// </summary>
        private readonly IFileProvider _fileProvider;

        /// <summary>
        /// Fails fast on a missing configuration or an empty storage directory, so no action can
        /// run against an unset root; PhysicalFileProvider itself throws if the directory is not an
        /// absolute path.
        /// </summary>
        public UserStorageController(ISympholightConfiguration configuration)
        {
            if (configuration is null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (string.IsNullOrEmpty(configuration.UserStorageDirectory))
            {
                throw new ArgumentException("Cannot be null or empty.", nameof(configuration));
            }

            _configuration = configuration;
            _fileProvider = new PhysicalFileProvider(configuration.UserStorageDirectory);
        }

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.OK, typeof(IDirectoryContents))]
        public ActionResult<IDirectoryContents> GetDirectory([FromHeader] string path = "")
        {
            // A header sent empty or bound as null both mean the storage root.
            if (path is null)
            {
                path = string.Empty;
            }

            // The provider resolves the path relative to its root; a path that does not name an
            // existing directory yields contents whose Exists is false instead of an error.
            return Ok(_fileProvider.GetDirectoryContents(path));
        }

        [HttpPost("delete")]
        [SwaggerDefaultResponse]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse),
            Description =
                "Returned if the specified path contains \"..\" syntax, the specified path does not point to an existing file or directory or an unexpected error occurred.")]
        public IActionResult Delete([FromHeader] string path = "")
        {
            // Null becomes empty, which after the cleaning below selects the storage root itself.
            if (path is null)
            {
                path = string.Empty;
            }

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ApiBadRequest("Specified path is invalid.");
            }

            // Any ".." substring is refused, including names such as "a..b", so the path cannot
            // climb above the storage root.
            if (path.Contains(".."))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            // Leading and trailing separators are stripped so the path stays relative, e.g.
            // "/docs/report.txt/" becomes "docs/report.txt" and "/" becomes empty.
            path = path
                .TrimStart(Path.AltDirectorySeparatorChar)
                .TrimEnd(Path.AltDirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar);
            // Backslashes become '/', so docs\a.txt and docs/a.txt name the same entry.
            path = path.Replace('\\', Path.AltDirectorySeparatorChar);

            // Anything still rooted, such as "C:/x" on Windows, is refused because Path.Combine
            // would otherwise drop the storage root and return that path unchanged.
            if (Path.IsPathRooted(path))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            var combinedPath = Path.Combine(_configuration.UserStorageDirectory, path);

            // Both probes run before any deletion; if neither matches, the else branch below
            // reports the path as missing.
            var isDirectory = Directory.Exists(combinedPath);
            var isFile = System.IO.File.Exists(combinedPath);

            try
            {
                if (isDirectory)
                {
                    // An empty path means the root: every child file and folder is removed, but
                    // the root folder itself is kept.
                    if (string.IsNullOrEmpty(path))
                    {
                        var contents = _fileProvider.GetDirectoryContents(path);

                        foreach (var item in contents)
                        {
                            // Child folders are deleted recursively; listed entries that no longer
                            // exist on disk are skipped.
                            if (item.IsDirectory && Directory.Exists(item.PhysicalPath))
                            {
                                Directory.Delete(item.PhysicalPath, true);
                            }
                            else if (System.IO.File.Exists(item.PhysicalPath))
                            {
                                System.IO.File.Delete(item.PhysicalPath);
                            }
                        }
                    }
                    else
                    {
                        // Recursive delete removes the folder together with all its contents.
                        Directory.Delete(combinedPath, true);
                    }
                }
                else if (isFile)
                {
                    // The file is resolved through the provider and deleted only if its physical
                    // path still exists; otherwise the request still ends with Ok.
                    var fileInfo = _fileProvider.GetFileInfo(path);

                    if (System.IO.File.Exists(fileInfo.PhysicalPath))
                    {
                        System.IO.File.Delete(fileInfo.PhysicalPath);
                    }
                }
                else
                {
                    return new ApiBadRequest("Specified path does not point to an existing file or directory (" +
                                             combinedPath + ").");
                }
            }
            catch (IOException exception)
            {
                // I/O and permission failures, such as a locked file, become bad requests carrying
                // the exception message; other exception types are not caught here.
                return new ApiBadRequest(exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                return new ApiBadRequest(exception.Message);
            }

            return Ok();
        }

        [HttpPost("move")]
        [SwaggerDefaultResponse]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse),
            Description =
                "Returned if the specified path contains \"..\" syntax, the specified source path does not point to an existing file / directory, the destination path points to an already existing file / directory or an unexpected error occurred.")]
        public IActionResult Move([FromHeader] string sourceFileName, [FromHeader] string destinationFileName)
        {
            // Unlike Delete, an empty source or destination is refused, so neither side can name
            // the storage root itself.
            if (string.IsNullOrEmpty(sourceFileName))
            {
                return new ApiBadRequest("Source path is null or empty.");
            }

            if (string.IsNullOrEmpty(destinationFileName))
            {
                return new ApiBadRequest("Destination path is null or empty.");
            }

            // Check if one of the given paths contains dots (which means navigating into the parent directory).
            if (sourceFileName.Contains("..") || destinationFileName.Contains(".."))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            // Check if one of the given paths contains invalid path characters.
            if (sourceFileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ApiBadRequest("Source path is invalid.");
            }

            if (destinationFileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ApiBadRequest("Destination path is invalid.");
            }

            // The source is cleaned the same way as in Delete, e.g. "/music/song.mp3/" becomes
            // "music/song.mp3".
            sourceFileName = sourceFileName
                .TrimStart(Path.AltDirectorySeparatorChar)
                .TrimEnd(Path.AltDirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar);
            sourceFileName = sourceFileName.Replace('\\', Path.AltDirectorySeparatorChar);

            if (Path.IsPathRooted(sourceFileName))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            var sourceCombinedPath = Path.Combine(_configuration.UserStorageDirectory, sourceFileName);

            // The source's existence is checked before the destination is even cleaned, so a
            // missing source is reported as not found ahead of any destination error.
            var isDirectory = Directory.Exists(sourceCombinedPath);
            if (!System.IO.File.Exists(sourceCombinedPath) && !isDirectory)
            {
                return new ApiNotFound("Specified source path does not point to an existing file or directory.");
            }

            destinationFileName = destinationFileName
                .TrimStart(Path.AltDirectorySeparatorChar)
                .TrimEnd(Path.AltDirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar);
            destinationFileName = destinationFileName.Replace('\\', Path.AltDirectorySeparatorChar);

            if (Path.IsPathRooted(destinationFileName))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            var destinationCombinedPath = Path.Combine(_configuration.UserStorageDirectory, destinationFileName);

            // An existing file or folder at the destination is never overwritten; the request is
            // refused instead.
            if (System.IO.File.Exists(destinationCombinedPath) || Directory.Exists(destinationCombinedPath))
            {
                return new ApiBadRequest("Specified destination path already exists.");
            }

            try
            {
                // Uses the directory probe taken earlier; a folder moves with all its contents,
                // and a missing destination parent surfaces as an IOException handled below.
                if (isDirectory)
                {
                    Directory.Move(sourceCombinedPath, destinationCombinedPath);
                }
                else
                {
                    // This has to be checked manually, as the Move operation does not validate the destination file name.
                    var fileName = Path.GetFileName(destinationCombinedPath);
                    if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        return new ApiBadRequest("Destination path is invalid.");
                    }

                    System.IO.File.Move(sourceCombinedPath, destinationCombinedPath);
                }
            }
            catch (ArgumentException exception)
            {
                // ArgumentException is caught here too, so paths the framework rejects as
                // malformed also become bad requests.
                return new ApiBadRequest(exception.Message);
            }
            catch (IOException exception)
            {
                return new ApiBadRequest(exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                return new ApiBadRequest(exception.Message);
            }

            return Ok();
        }

        [HttpPost("directory/create")]
        [SwaggerDefaultResponse]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse),
            Description =
                "Returned if the specified path contains \"..\" syntax, the specified path points to an existing directory or an unexpected error occurred.")]
        public IActionResult CreateDirectory([FromHeader] string path = "")
        {
            // Empty is refused, but "/" passes this check, trims to empty, names the existing root
            // and returns Ok.
            if (string.IsNullOrEmpty(path))
            {
                return new ApiBadRequest("The path was empty.");
            }

            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ApiBadRequest("Specified path is invalid.");
            }

            if (path.Contains(".."))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            path = path
                .TrimStart(Path.AltDirectorySeparatorChar)
                .TrimEnd(Path.AltDirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar)
                .TrimEnd(Path.DirectorySeparatorChar);
            path = path.Replace('\\', Path.AltDirectorySeparatorChar);

            if (Path.IsPathRooted(path))
            {
                return new ApiBadRequest("Invalid syntax within the specified path.");
            }

            var combinedPath = Path.Combine(_configuration.UserStorageDirectory, path);

            try
            {
                // An existing directory is not an error, so repeated calls with the same path
                // return Ok.
                if (Directory.Exists(combinedPath))
                {
                    return Ok();
                }

                // Creates every missing level, e.g. "a/b/c" creates a, a/b and a/b/c as needed; if
                // a file already sits at that path, the IOException becomes a bad request.
                Directory.CreateDirectory(combinedPath);

                return Ok();
            }
            catch (ArgumentException exception)
            {
                return new ApiBadRequest(exception.Message);
            }
            catch (IOException exception)
            {
                return new ApiBadRequest(exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                return new ApiBadRequest(exception.Message);
            }
        }
    }
}
