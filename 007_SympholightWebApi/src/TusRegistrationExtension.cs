/*
 * Exposes a tus resumable-upload endpoint at /engineBase/media/upload that writes incoming data
 * into an "upload" folder under the media directory. When a named upload completes, the file is
 * moved into the media directory under its given name. Requests from unauthenticated users fail
 * with 401, and any upload that is not a concatenation partial must carry non-empty "name"
 * metadata. The media path is read once at registration from IUserStorage, so that service must be
 * registered before this runs, and every upload's event handlers capture the same tempPath and
 * mediaPath.
 */
namespace SympholightWebApi
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    using Torverex.Contracts.UserAccess;

    using log4net;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;

    using tusdotnet;
    using tusdotnet.Interfaces;
    using tusdotnet.Models;
    using tusdotnet.Models.Concatenation;
    using tusdotnet.Models.Configuration;
    using tusdotnet.Models.Expiration;
    using tusdotnet.Stores;

    internal static class TusRegistrationExtension
    {
        public static IApplicationBuilder RegisterTusendpoint(this IApplicationBuilder app)
        {
            // GetService returns null when IUserStorage is not registered, which would make this
            // line throw at startup.
            var mediaPath = app.ApplicationServices.GetService<IUserStorage>().GetPath(UserLocation.Media);
            var tempPath = Path.Combine(mediaPath, "upload");
            // The disk store writes into this folder, so it is created up front; CreateDirectory
            // also creates any missing parent folders.
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // The configuration factory runs for each request and builds a new TusDiskStore over
            // the same folder, so uploads persist between requests only through the files on disk.
            app.UseTus(
                httpContext => new DefaultTusConfiguration
                {
                    Store = new TusDiskStore(tempPath),
                    UrlPath = "/engineBase/media/upload",
                    Events = new Events
                    {
                        OnAuthorizeAsync = eventContext =>
                        {
                            if (!eventContext.HttpContext.User.Identity.IsAuthenticated)
                            {
                                eventContext.FailRequest(System.Net.HttpStatusCode.Unauthorized);
                                return Task.CompletedTask;
                            }

                            return Task.CompletedTask;
                        },
                        OnBeforeCreateAsync = eventContext =>
                        {
                            // Partial files (for concatenation) are always byte exact, meaning we can't check extension for them
                            if (eventContext.FileConcatenation is FileConcatPartial)
                            {
                                return Task.CompletedTask;
                            }

                            // A whole or final upload without a usable name is refused at
                            // creation, because the completion handler needs that name to build
                            // the destination path.
                            if (!eventContext.Metadata.ContainsKey("name") || eventContext.Metadata["name"].HasEmptyValue)
                            {
                                eventContext.FailRequest("name metadata must be specified. ");
                            }

                            return Task.CompletedTask;
                        },
                        OnFileCompleteAsync = async eventContext =>
                        {
                            // The logger is resolved from the service provider each time an upload
                            // completes, not once at registration.
                            var logger = app.ApplicationServices.GetService<ILog>();

                            logger.Debug(
                                "Upload of " + eventContext.FileId + " completed using " +
                                eventContext.Store.GetType().FullName);

                            if (eventContext.Store is ITusReadableStore store)
                            {
                                // Get the uploaded file and its metadata
                                ITusFile file = await store.GetFileAsync(eventContext.FileId, default);
                                var metadata = await file.GetMetadataAsync(default);
                                if (!metadata.ContainsKey("name"))
                                {
                                    // Partial uploads carry no name; they are kept for concatenation.
                                    return;
                                }

                                var fileName = System.Text.Encoding.UTF8.GetString(metadata["name"].GetBytes());

                                logger.Info("Processing file " + fileName + " ...");
                                var moved = false;

                                try
                                {
                                    // Move the uploaded file
                                    var sourcePath = Path.Combine(
                                        tempPath,
                                        file.Id);
                                    // Path.GetFileName drops any directory part of the
                                    // client-supplied name. For example, "videos/clip.mp4" becomes
                                    // "clip.mp4", so the file lands directly in the media folder.
                                    var destinationPath = Path.Combine(
                                        mediaPath,
                                        Path.GetFileName(fileName));

                                    // An existing file with the same name is deleted first because
                                    // File.Move fails when the destination exists, so a later
                                    // upload replaces an earlier one.
                                    if (File.Exists(destinationPath))
                                    {
                                        File.Delete(destinationPath);
                                    }

                                    // The move relies on the disk store keeping each upload's data
                                    // in a file named by its id inside tempPath.
                                    File.Move(sourcePath, destinationPath);
                                    moved = true;
                                }
                                catch (IOException e)
                                {
                                    // Only IOException is handled here. Any other exception
                                    // propagates out of the completion handler after the finally
                                    // block runs.
                                    logger.Error(
                                        "Conversion of " + fileName +
                                        " failed. The file cannot be converted with FFmpeg.");
                                }
                                finally
                                {
                                    // The upload entry is removed from the store only once the
                                    // move succeeded, so a failed move keeps the uploaded data.
                                    if (moved && eventContext.Store is ITusTerminationStore terminationStore)
                                    {
                                        await terminationStore.DeleteFileAsync(file.Id, default);
                                    }
                                }
                            }
                        }
                    },
                    // Set an expiration time where incomplete files can no longer be updated.
                    // This value can either be absolute or sliding.
                    // Absolute expiration will be saved per file on create
                    // Sliding expiration will be saved per file on create and updated on each patch/update.
                    Expiration = new AbsoluteExpiration(TimeSpan.FromMinutes(5))
                });

            return app;
        }
    }
}
