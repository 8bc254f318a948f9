/*
 * Accepts a multipart file upload and writes it under the folder that IUserStorage gives for the
 * caller's chosen location. It then reads the written file back to report its size and SHA-256
 * hash. UploadFile runs the steps in order: SaveFileAsync must finish before ComputeFileHash and
 * FileInfo run, since both read the file from disk.
 */
using Torverex.Contracts.Internal;
using Torverex.Contracts.UserAccess;
using Torverex.License.Contracts.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NSwag.Annotations;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SympholightWebApi.Entities;
using SympholightWebApi.ResponseCodes;

namespace SympholightWebApi.Controllers
{
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    [Ensure(LicenseOptions.SizeControl)]
    public class FileUploadController : ControllerBase
    {
        static long counter = 0;
        private readonly IUserStorage m_userStorage;

        public FileUploadController(IUserStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            m_userStorage = storage;
        }

        /// <summary>
        /// Both limits are 4294967296 bytes (4 GiB), so the request body and its multipart section
        /// may each reach that size.
        /// </summary>
        [HttpPost("formupload", Name = "formupload")]
        [Consumes("multipart/form-data")]
        [RequestSizeLimit(4294967296L)]
        [RequestFormLimits(MultipartBodyLengthLimit = 4294967296L)]
        [SwaggerResponse(HttpStatusCode.OK, typeof(FileUploadResponse))]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse))]
        public async Task<ActionResult<FileUploadResponse>> UploadFile(IFormFile file, UserLocation userLocation)
        {
            if (file == null)
            {
                return new ApiBadRequest("No file uploaded.");
            }

            // Path.GetFileName keeps only the last segment of the client-supplied name, so
            // "dir/a.txt" is stored as "a.txt" in the location folder.
            string filePath = Path.Combine(m_userStorage.GetPath(userLocation), Path.GetFileName(file.FileName));
            // A file already at that path is replaced, because SaveFileAsync opens it with
            // FileMode.Create.
            bool result = await SaveFileAsync(file, filePath);
            if (!result)
            {
                return new ApiBadRequest("Failed to save file.");
            }

            string hash = ComputeFileHash(filePath);
            long size = new FileInfo(filePath).Length;

            // The response echoes the name as the client sent it, not the trimmed name used on
            // disk.
            return Ok(new FileUploadResponse(file.FileName, size, hash));
        }

        private static string ComputeFileHash(string filePath)
        {
            using (FileStream fileStream = System.IO.File.OpenRead(filePath))
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hashBytes = sha.ComputeHash(fileStream);
                // BitConverter.ToString gives uppercase pairs joined by dashes, like "AB-CD".
                // Removing the dashes leaves 64 hex characters for the 32-byte digest.
                return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
            }
        }
        private static async Task<bool> SaveFileAsync(IFormFile file, string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    await file.CopyToAsync(stream);
                }

                return true;
            }
            catch (IOException)
            {
                // Only an IOException becomes false and so a 400 response. Any other exception
                // leaves this method unhandled.
                return false;
            }
        }
    }
}
