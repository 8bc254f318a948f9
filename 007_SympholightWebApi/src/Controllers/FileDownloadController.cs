/*
 * Starts, lists, queries and cancels file download jobs that place files in the user storage. Jobs
 * are built by the user job factory, registered with the user job registry, and read back from it
 * by integer key. Only jobs of type FileDownload are visible through this controller, so a job of
 * another type with a matching id is reported as not found. StartDownload resolves a destination
 * folder through the user storage and picks a file name. It then refuses any target that resolves
 * outside that folder before creating the job.
 */
using System;
using System.IO;
using System.Linq;
using Torverex.Contracts.Internal.UserAccess;
using Torverex.Contracts.UserAccess;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using SympholightWebApi.Properties;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
   /// <summary>
   /// Controller for downloading files into the user storage.
   /// </summary>
   [ApiController()]
   [Route("api/[controller]")]
   [Ensure(LicenseOptions.Standard)]
   [Authorize]
   public class FileDownloadController : ControllerBase
   {
      private readonly IUserJobs userJobs;
      private readonly IUserJobFactory userJobFactory;
      private readonly IUserStorage storage;

      /// <summary>
      /// Initializes a new instance of the <see cref="FileDownloadController" /> class.
      /// </summary>
      /// <param name="userJobs">The user jobs.</param>
      /// <param name="userJobFactory">The user job factory.</param>
      /// <param name="storage">The user storage.</param>
      /// <exception cref="ArgumentNullException">
      /// userJobs
      /// or
      /// userJobFactory
      /// or
      /// storage
      /// </exception>
      public FileDownloadController(IUserJobs userJobs, IUserJobFactory userJobFactory, IUserStorage storage)
      {
         // All three dependencies are checked before any field is assigned; the first null in this
         // order is the one reported.
         if (userJobs == null)
            throw new ArgumentNullException(nameof(userJobs));
         if (userJobFactory == null)
            throw new ArgumentNullException(nameof(userJobFactory));
         if (storage == null)
            throw new ArgumentNullException(nameof(storage));

         this.userJobs = userJobs;
         this.userJobFactory = userJobFactory;
         this.storage = storage;
      }

      /// <summary>
      /// Gets all registered file download jobs.
      /// </summary>
      /// <response code="200">The download job result with all available informations.</response>
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(FileDownloadJob[]))]
      [HttpGet]
      public ActionResult<FileDownloadJob[]> GetAll()
          => Ok(userJobs.GetJobStatus().Where(j => j.Type == UserJobTypeInternal.FileDownload).Select(j => new FileDownloadJob(j)).ToArray());

      /// <summary>
      /// Gets the status of the specified file download job id.
      /// </summary>
      /// <param name="jobid">The file download job id.</param>
      /// <returns>The download job result with all available informations.</returns>
      /// <response code="200">The download job result with all available informations.</response>
      /// <response code="404">Returned if no file download job with the specified jobId can be found.</response>
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(FileDownloadJob))]
      [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if no file download job with the specified jobId can be found.")]
      [HttpGet("{jobid}")]
      public ActionResult<FileDownloadJob> Get(int jobid) =>
          userJobs.GetJobStatus(jobid, out var status) && status.Type == UserJobTypeInternal.FileDownload
          ? (ActionResult<FileDownloadJob>)Ok(new FileDownloadJob(status))
          : (ActionResult<FileDownloadJob>)new ApiNotFound(string.Format(Resources.FileDownloadJobNotFound, jobid));

      /// <summary>
      /// Starts the file download of the passed file path. 
      /// </summary>
      /// <param name="arguments">The source path of the file to download. Should be an absolute file path or Url directly pointing at the file to load.</param>
      /// <returns>A <seealso cref="FileDownloadJob" /> with all currently available informations about the task.</returns>
      /// <response code="200">A <seealso cref="FileDownloadJob" /> with all currently available informations about the task.</response>
      /// <response code="400">Returned if the specified source is null, empty or does not contain a file name with extension. </response>
      [SwaggerResponse(System.Net.HttpStatusCode.OK, typeof(FileDownloadJob))]
      [SwaggerResponse(System.Net.HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Returned if the specified source is null, empty or does not contain a file name with extension.")]
      [HttpPost]
      public ActionResult<FileDownloadJob> StartDownload([FromBody] FileDownloadArguments arguments)
      {
         // Only a null or empty Source is caught here; any other value goes straight to the Uri
         // constructor on the next line.
         if (string.IsNullOrEmpty(arguments.Source))
            return (ActionResult<FileDownloadJob>)new ApiBadRequest(Resources.NullOrEmptyFileName);

         var sourceUri = new Uri(arguments.Source);
         // Destination is handed unchanged to the user storage, which turns it into the folder
         // used both for the target path and for the containment check.
         var destinationFolder = storage.GetPath(arguments.Destination);
         var destinationFileName = string.IsNullOrEmpty(arguments.FileName) ? Path.GetFileName(sourceUri.AbsolutePath) : arguments.FileName;

         // The name must have an extension, so clip.mp4 passes and README is rejected.
         if (string.IsNullOrEmpty(destinationFileName) || !Path.HasExtension(destinationFileName))
            return (ActionResult<FileDownloadJob>)new ApiBadRequest(Resources.NullOrEmptyFileNameWithExtension);

         // A FileName with parent-directory segments or a rooted path can make the combined path
         // leave the destination folder. This check rejects such targets with 400, using the same
         // message as the extension check.
         var destinationPath = Path.Combine(destinationFolder, destinationFileName);
         if (!IsInsideFolder(destinationFolder, destinationPath))
            return (ActionResult<FileDownloadJob>)new ApiBadRequest(Resources.NullOrEmptyFileNameWithExtension);

         // The job is tagged as created by the Web API. It is created, then added to the registry,
         // and only then read back by its Key, so the returned status describes the job after
         // registration.
         var download = userJobFactory.GetFileDownloadJob(sourceUri, destinationPath, UserJobCreatorInternal.WebApi);
         userJobs.AddJob(download);
         var jobStatus = GetJobStatus(download.Key);
         return Ok(new FileDownloadJob(jobStatus));
      }


      /// <summary>
      /// Cancels a file download of the specified download job id.
      /// </summary>
      /// <param name="jobid">The file download job id.</param>
      /// <response code="404">Returned if no file download job could be found for the specified job id.</response>
      [SwaggerDefaultResponse]
      [SwaggerResponse(System.Net.HttpStatusCode.NotFound, typeof(ApiResponse), Description = "Returned if no file download job could be found for the specified job id.")]
      [HttpPost("{jobid}/cancel")]
      public IActionResult Cancel(int jobid)
      {
         // Cancellation only goes ahead for an existing FileDownload job; otherwise the answer is
         // 404 and no job is touched.
         if (userJobs.GetJobStatus(jobid, out var status) && status.Type == UserJobTypeInternal.FileDownload)
         {
            userJobs.CancelJob(jobid);
            return Ok();
         }
         return new ApiNotFound(string.Format(Resources.FileDownloadJobNotFound, jobid));
      }

      /// <summary>
      /// Yields null instead of throwing when the key is unknown.
      /// </summary>
      private IUserJobStatus GetJobStatus(int key) => userJobs.GetJobStatus(key, out var jobStatus) ? jobStatus : null;

      /// <summary>
      /// Decides containment by comparing fully resolved paths as strings, so parent-directory
      /// segments are collapsed before the comparison.
      /// </summary>
      private static bool IsInsideFolder(string folder, string path)
      {
         // An empty folder stands for the current directory.
         var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
         // The trailing separator keeps sibling folders with the same prefix out. For a folder
         // C:\data the root becomes C:\data\, so C:\data\a.mp4 matches while C:\database\a.mp4
         // does not.
         if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;
         // The comparison ignores case, so C:\Data\a.mp4 counts as inside C:\data.
         return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }
   }
}
