using Torverex.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Physical;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.IO;

namespace SympholightWebApi.Controllers
{
    /// <summary>
    /// Deals with requests for static files.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    [Authorize]
    public class StaticFileAccessController : ControllerBase
    {
        private readonly ISympholightConfigurationInternal configuration;

        /// <summary>
        /// Constructor of the class
        /// </summary>
        public StaticFileAccessController(ISympholightConfigurationInternal configuration)
        {
            if (configuration is null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            this.configuration = configuration;
        }

        /// <summary>
        /// Returns the file for the specifed path.
        /// </summary>
        /// <param name="path">Can be a jpg, png, tiff, bmp, svg, gif, mp4, mkv, mov, avi, mp3, wav or wmav file.</param>
        /// <seealso href="https://stackoverflow.com/questions/50831729/swagger-how-to-ignore-an-endpoint-but-not-an-entire-controller?answertab=votes#tab-top"/>
        [HttpGet("{path}")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public IActionResult Get(string path)
        {
            // Hosting must be enabled in configuration before any path is examined.
            if (!configuration.IsStaticFileHostingEnabled)
            {
                return new BadRequestObjectResult("Static file hosting is disabled.");
            }
            else if (path.Contains("..") || Path.IsPathRooted(path))
            {
                return new BadRequestObjectResult("Path traversal is not allowed.");
            }

            // Files are served only from the "New Show Directory" folder under the user storage
            // directory.
            var fullPath = Path.Combine(configuration.UserStorageDirectory, "New Show Directory", path);

            var provider = new FileExtensionContentTypeProvider();

            // The MIME type is chosen from the file extension alone, so a file with an unknown
            // extension is refused even if it exists.
            if (provider.TryGetContentType(fullPath, out var contentType))
            {
                return PhysicalFile(fullPath, contentType);
            }
            return new BadRequestObjectResult($"Could not get MIME type for file at \"{fullPath}\".");
        }
    }
}
