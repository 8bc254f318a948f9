/*
 * Exposes the media library over HTTP: it lists items as a flat list or a tree, removes an item,
 * checks whether an item is used by content, and manages video import jobs. Item calls go to the
 * media library provider and the design-time content provider. Job listing, lookup and
 * cancellation go through the user job service, which holds jobs of every type, so each job
 * endpoint filters down to video imports. An import first resolves the source file inside a
 * storage location, then asks the media library for a job, starts it, and reads its status back
 * from the job service by job id.
 */
using System;
using System.IO;
using System.Linq;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.UserAccess;
using Torverex.Contracts.Providers;
using Torverex.Contracts.UserAccess;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using CommonLocalizationStrings = SympholightWebApi.Properties.Resources;
using SympholightWebApi.Entities;
using SympholightWebApi.Entities.MediaLibrary;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
/// <summary>
/// API controller for the MediaLibrary.
/// </summary>
[Authorize]
[Ensure(LicenseOptions.MediaLibrary)]
[Route("api/[controller]")]
[ApiController]
public class MediaLibraryController : ControllerBase
{
    private readonly IMediaLibraryProvider _mediaLibrary;
    private readonly IDesignTimeContentProvider _designTimeContentProvider;
        /// <summary>
        /// Job registry used for status and cancellation; it holds jobs of every type, so each job
        /// endpoint here checks for ImportVideo.
        /// </summary>
        private readonly IUserJobs _userJobs;
        /// <summary>
        /// Maps the Source location from the import arguments to a directory path on disk.
        /// </summary>
        private readonly IUserStorage _storage;

    /// <summary>
    /// Creates an instance of the <see cref="MediaLibraryController"/> class.
    /// </summary>
    /// <param name="mediaLibrary">The <see cref="IMediaLibraryProvider"/> instance.</param>
    /// <param name="designTimeContentProvider">The <see cref="IDesignTimeContentProvider"/> instance.</param>
    public MediaLibraryController(IMediaLibraryProvider mediaLibrary, IDesignTimeContentProvider designTimeContentProvider, IUserJobs userJobs, IUserStorage storage)
    {
        // Each dependency is checked when the controller is built, so a missing one fails there
        // and not on the first request that uses it.
        if (mediaLibrary == null)
        {
            throw new ArgumentNullException(nameof(mediaLibrary));
        }
        if (designTimeContentProvider == null)
        {
            throw new ArgumentNullException(nameof(designTimeContentProvider));
        }
        if (userJobs == null)
        {
            throw new ArgumentNullException(nameof(userJobs));
        }
        if (storage == null)
        {
            throw new ArgumentNullException(nameof(storage));
        }
        _mediaLibrary = mediaLibrary;
        _designTimeContentProvider = designTimeContentProvider;
            _userJobs = userJobs;
            _storage = storage;
    }

    /// <summary>
    /// Returns all media library items.
    /// </summary>
    /// <param name="view">The requested media library view. Possible values are 'flat' and 'tree'.</param>
    /// <remarks>Not all items may contain all properties, depending on their type. Instead of using the 'GetAll()' method combined with the filter query, it is encouraged to use
    /// another API controller, e.g. 'VideoClips', 'Textures' etc. This method is supposed to just 'search' within the media library, such as finding all files which use a file name stored
    /// in a directory other than the specified one.</remarks>
    /// <returns>An array of media library items.</returns>
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(MediaLibraryItem[]))]
    [HttpGet]
    public ActionResult<MediaLibraryItem[]> GetAll(string view = "tree")
    {
        // The comparison is exact and case-sensitive, so any other value, including null or
        // 'Flat', falls through to the tree view.
        if (view == "flat")
        {
            return Ok(_mediaLibrary.Items.Select(MediaLibraryItem.CreateMediaLibraryItem).OrderBy(item => item.DisplayName));
        }
        // OrderBy reorders only the mapped entries of ItemTree itself; any children carried inside
        // those entries are not sorted here.
        return Ok(_mediaLibrary.ItemTree.Select(MediaLibraryItem.CreateMediaLibraryItem).OrderBy(item => item.DisplayName));
    }

    /// <summary>
    /// Removes the specified media library item.
    /// </summary>
    /// <param name="id">The identifier of the media library item.</param>
    [SwaggerDefaultResponse]
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiBadRequest), Description = "Returned if the specified id was empty.")]
    [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiNotFound), Description = "Returned if a media item with the specified id could not be found.")]
    [HttpPost("{id}/remove")]
    public ActionResult Remove(Guid id)
    {
        // An empty Guid is rejected with 400 before any lookup, which keeps it apart from the 404
        // a missing item gets.
        if (Guid.Empty == id)
        {
            return new ApiBadRequest(CommonLocalizationStrings.MediaItemIdMustNotBeEmpty);
        }
        // Existence is checked first so that an unknown id answers 404 and never reaches Remove.
        if (!_mediaLibrary.Contains(id))
        {
            return new ApiNotFound(CommonLocalizationStrings.MediaItemWithTheSpecifiedIdCouldNotBeFound);
        }
        _mediaLibrary.Remove(id);
        return Ok();
    }

    /// <summary>
    /// Determines if the item with the specified id is used by any content sequences.
    /// </summary>
    /// <param name="id">The identifier of the media library item to check.</param>
    [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiBadRequest), Description = "Returned if the specified id was empty.")]
    [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(IsItemInUseResult))]
    [HttpGet("{id}/isiteminuse")]
    public ActionResult<IsItemInUseResult> IsItemInUse(Guid id)
    {
        // Only the empty id is rejected; an id that names no item goes straight to IsInUse, and
        // there is no 404 path here.
        if (Guid.Empty == id)
        {
            return new ApiBadRequest(CommonLocalizationStrings.MediaItemIdMustNotBeEmpty);
        }
        return Ok(new IsItemInUseResult(_designTimeContentProvider.IsInUse(id)));
    }

        [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(ImportVideoJob[]))]
        [Route("video/import")]
        [HttpGet]
        public ActionResult<ImportVideoJob[]> GetAllImportVideoJobs()
        {
            // GetJobStatus returns jobs of every type, so only ImportVideo entries are kept and
            // wrapped as ImportVideoJob; when there are none the result is an empty array.
            return Ok(this._userJobs.GetJobStatus().Where(jobstatus => jobstatus.Type == UserJobTypeInternal.ImportVideo).Select(jobstatus => new ImportVideoJob(jobstatus)).ToArray());
        }

        [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if no file download job with the specified jobId can be found.")]
        [HttpGet("video/import/{jobid}")]
        public ActionResult<ImportVideoJob> GetImportVideoJob(int jobid)
        {
            IUserJobStatus jobstatus;
            // A job that exists but has another type gets the same 404 as an unknown id, so this
            // endpoint never returns non-import jobs.
            if (this._userJobs.GetJobStatus(jobid, out jobstatus))
            {
                if (jobstatus.Type != UserJobTypeInternal.ImportVideo)
                {
                    return new ApiNotFound(string.Format(CommonLocalizationStrings.ImportVideoJobNotFound, jobid));
                }
                return Ok(new ImportVideoJob(jobstatus));
            }
            return new ApiNotFound(string.Format(CommonLocalizationStrings.ImportVideoJobNotFound, jobid));
        }

        [SwaggerDefaultResponse]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if no import video job could be found for the specified job id.")]
        [HttpPost("video/import/{jobid}/cancel")]
        public IActionResult CancelImportVideoJob(int jobid)
        {
            IUserJobStatus jobstatus;
            // CancelJob is reached only when the id resolves to an ImportVideo job; unknown ids
            // and jobs of other types both fall through to the 404 below.
            if (this._userJobs.GetJobStatus(jobid, out jobstatus))
            {
                if (jobstatus.Type == UserJobTypeInternal.ImportVideo)
                {
                    this._userJobs.CancelJob(jobid);
                    return Ok();
                }
            }
            return new ApiNotFound(string.Format(CommonLocalizationStrings.ImportVideoJobNotFound, jobid));
        }

        /// <summary>
        /// Imports the specified video from the storage location into the media library and starts the encoding of the video.
        /// </summary>
        /// <param name="importVideoArguments">An <see cref="ImportVideoArguments"/> instance that contains source and target names and locations of the to be imported video file, and the encoding parameters for the target video file.</param>
        [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(ImportVideoJob))]
        [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if no import video job could be found for the specified job id.")]
        [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the specified source file name is null, empty or does not contain a file name with extension.")]
        [Route("video/import")]
        [HttpPost]
        public ActionResult<ImportVideoJob> ImportVideo([FromBody] ImportVideoArguments importVideoArguments)
        {
            // Only a null or empty name is rejected here; a name that points outside the storage
            // location is caught by the containment check below.
            if (string.IsNullOrEmpty(importVideoArguments.SourceFilename))
            {
                return new ApiBadRequest(CommonLocalizationStrings.SourceFilenameMustNotBeNullOrEmpty);
            }
            // The location path is normalised and given exactly one trailing separator, so the
            // prefix test below matches whole directory names: a root of /data/in/ does not match
            // /data/input/x.mp4.
            string root = Path.GetFullPath(this._storage.GetPath(importVideoArguments.Source)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves '..' segments, so the name ../x.mp4 under /data/in/ becomes
            // /data/x.mp4. A rooted name makes Path.Combine ignore root entirely. The prefix test
            // below rejects both cases.
            string path = Path.GetFullPath(Path.Combine(root, importVideoArguments.SourceFilename));
            // A path outside the location and a missing file both get the same 404, so a job is
            // created only for an existing file inside the location.
            if (!path.StartsWith(root, StringComparison.Ordinal) || !System.IO.File.Exists(path))
            {
                return new ApiNotFound(CommonLocalizationStrings.SourceFileNotFoundInSourceLocation);
            }
            // The job receives the raw SourceFilename and Source, not the resolved path. It also
            // gets the full arguments, which carry the encoding settings, and is marked as created
            // by a user.
            IImportVideoJob importVideoJob = this._mediaLibrary.GetImportVideoJob(importVideoArguments.Name, importVideoArguments.SourceFilename, importVideoArguments.Source, importVideoArguments.MediaLibraryFolder, importVideoArguments, UserJobCreatorInternal.User);
            // The job is started before its status is read, so the returned body is the registry
            // entry for the started job, found by its JobId.
            importVideoJob.Start();
            IUserJobStatus userjobstatus = this.GetUserJobStatus(importVideoJob.JobId);
            return Ok(new ImportVideoJob(userjobstatus));
        }

        /// <summary>
        /// Returns the registry status for a job id, or null when the job service has no entry for
        /// it.
        /// </summary>
        private IUserJobStatus GetUserJobStatus(int jobid)
        {
            IUserJobStatus jobstatus;
            if (this._userJobs.GetJobStatus(jobid, out jobstatus))
            {
                return jobstatus;
            }
            return null;
        }
}
}
