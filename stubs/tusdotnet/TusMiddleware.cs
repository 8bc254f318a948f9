// Stand-in for tusdotnet: the middleware that answers the tus 1.0.0 protocol on the configured
// path (OPTIONS, POST creation, HEAD, PATCH, DELETE) and calls the configured events.
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using tusdotnet.Interfaces;
using tusdotnet.Models;
using tusdotnet.Models.Concatenation;
using tusdotnet.Models.Configuration;

namespace tusdotnet
{
    public static class TusAppBuilderExtensions
    {
        public static IApplicationBuilder UseTus(this IApplicationBuilder builder, Func<HttpContext, DefaultTusConfiguration> configFactory)
            => builder.Use(next => context => new TusRequestHandler(context, configFactory).HandleAsync(next));
    }

    internal sealed class TusRequestHandler
    {
        private const string TusVersion = "1.0.0";

        private readonly HttpContext context;
        private readonly Func<HttpContext, DefaultTusConfiguration> configFactory;

        public TusRequestHandler(HttpContext context, Func<HttpContext, DefaultTusConfiguration> configFactory)
        {
            this.context = context;
            this.configFactory = configFactory;
        }

        public async Task HandleAsync(RequestDelegate next)
        {
            var config = configFactory(context);
            var path = context.Request.Path.Value ?? string.Empty;
            var urlPath = config.UrlPath.TrimEnd('/');
            string fileId = null;
            if (!string.Equals(path.TrimEnd('/'), urlPath, StringComparison.OrdinalIgnoreCase))
            {
                if (!path.StartsWith(urlPath + "/", StringComparison.OrdinalIgnoreCase) || path.Substring(urlPath.Length + 1).Contains("/"))
                {
                    await next(context);
                    return;
                }

                fileId = path.Substring(urlPath.Length + 1);
            }

            string method = context.Request.Headers["X-HTTP-Method-Override"];
            method = (string.IsNullOrEmpty(method) ? context.Request.Method : method).ToUpperInvariant();
            var events = config.Events ?? new Events();
            var store = config.Store;
            context.Response.Headers["Tus-Resumable"] = TusVersion;

            var authorize = new AuthorizeContext { HttpContext = context, Store = store, FileId = fileId };
            if (events.OnAuthorizeAsync != null)
            {
                await events.OnAuthorizeAsync(authorize);
            }

            if (authorize.HasFailed)
            {
                await RespondAsync(authorize.StatusCode.Value, authorize.ErrorMessage);
                return;
            }

            if (method == "OPTIONS")
            {
                context.Response.Headers["Tus-Version"] = TusVersion;
                context.Response.Headers["Tus-Extension"] = "creation,termination,expiration";
                context.Response.StatusCode = (int)HttpStatusCode.NoContent;
                return;
            }

            if (context.Request.Headers["Tus-Resumable"] != TusVersion)
            {
                context.Response.Headers["Tus-Version"] = TusVersion;
                await RespondAsync(HttpStatusCode.PreconditionFailed, "Tus-Resumable header must be " + TusVersion);
                return;
            }

            if (fileId == null)
            {
                if (method == "POST")
                {
                    await CreateAsync(config, events);
                }
                else
                {
                    await RespondAsync(HttpStatusCode.MethodNotAllowed, null);
                }

                return;
            }

            if (!await store.FileExistAsync(fileId, context.RequestAborted) || await IsExpiredAsync(store, fileId))
            {
                await RespondAsync(HttpStatusCode.NotFound, null);
                return;
            }

            switch (method)
            {
                case "HEAD":
                    await HeadAsync(store, fileId);
                    break;
                case "PATCH":
                    await PatchAsync(store, fileId, events);
                    break;
                case "DELETE":
                    if (!(store is ITusTerminationStore terminationStore))
                    {
                        await RespondAsync(HttpStatusCode.MethodNotAllowed, null);
                        break;
                    }

                    await terminationStore.DeleteFileAsync(fileId, context.RequestAborted);
                    context.Response.StatusCode = (int)HttpStatusCode.NoContent;
                    break;
                default:
                    await RespondAsync(HttpStatusCode.MethodNotAllowed, null);
                    break;
            }
        }

        private async Task CreateAsync(DefaultTusConfiguration config, Events events)
        {
            if (!long.TryParse(context.Request.Headers["Upload-Length"], NumberStyles.None, CultureInfo.InvariantCulture, out var uploadLength))
            {
                await RespondAsync(HttpStatusCode.BadRequest, "Missing or invalid Upload-Length header");
                return;
            }

            string metadataHeader = context.Request.Headers["Upload-Metadata"];
            var metadata = Metadata.Parse(metadataHeader);
            if (metadata == null)
            {
                await RespondAsync(HttpStatusCode.BadRequest, "Invalid Upload-Metadata header");
                return;
            }

            string concat = context.Request.Headers["Upload-Concat"];
            FileConcat fileConcat = null;
            if (!string.IsNullOrEmpty(concat))
            {
                if (concat != "partial")
                {
                    await RespondAsync(HttpStatusCode.BadRequest, "Unsupported Upload-Concat header");
                    return;
                }

                fileConcat = new FileConcatPartial();
            }

            var beforeCreate = new BeforeCreateContext { HttpContext = context, Store = config.Store, UploadLength = uploadLength, Metadata = metadata, FileConcatenation = fileConcat };
            if (events.OnBeforeCreateAsync != null)
            {
                await events.OnBeforeCreateAsync(beforeCreate);
            }

            if (beforeCreate.HasFailed)
            {
                await RespondAsync(beforeCreate.StatusCode.Value, beforeCreate.ErrorMessage);
                return;
            }

            var fileId = await config.Store.CreateFileAsync(uploadLength, metadataHeader, context.RequestAborted);
            if (config.Expiration != null && config.Store is ITusExpirationStore expirationStore)
            {
                var expires = DateTimeOffset.UtcNow.Add(config.Expiration.Timeout);
                await expirationStore.SetExpirationAsync(fileId, expires, context.RequestAborted);
                context.Response.Headers["Upload-Expires"] = expires.ToString("R", CultureInfo.InvariantCulture);
            }

            context.Response.Headers["Location"] = config.UrlPath.TrimEnd('/') + "/" + fileId;
            context.Response.StatusCode = (int)HttpStatusCode.Created;
            if (uploadLength == 0)
            {
                await CompleteAsync(config.Store, fileId, events);
            }
        }

        private async Task HeadAsync(ITusStore store, string fileId)
        {
            context.Response.Headers["Cache-Control"] = "no-store";
            context.Response.Headers["Upload-Offset"] = (await store.GetUploadOffsetAsync(fileId, context.RequestAborted)).ToString(CultureInfo.InvariantCulture);
            var uploadLength = await store.GetUploadLengthAsync(fileId, context.RequestAborted);
            if (uploadLength.HasValue)
            {
                context.Response.Headers["Upload-Length"] = uploadLength.Value.ToString(CultureInfo.InvariantCulture);
            }

            var metadata = await store.GetUploadMetadataAsync(fileId, context.RequestAborted);
            if (!string.IsNullOrEmpty(metadata))
            {
                context.Response.Headers["Upload-Metadata"] = metadata;
            }

            context.Response.StatusCode = (int)HttpStatusCode.OK;
        }

        private async Task PatchAsync(ITusStore store, string fileId, Events events)
        {
            if (!string.Equals(context.Request.ContentType, "application/offset+octet-stream", StringComparison.OrdinalIgnoreCase))
            {
                await RespondAsync(HttpStatusCode.UnsupportedMediaType, "Content-Type must be application/offset+octet-stream");
                return;
            }

            var offset = await store.GetUploadOffsetAsync(fileId, context.RequestAborted);
            if (!long.TryParse(context.Request.Headers["Upload-Offset"], NumberStyles.None, CultureInfo.InvariantCulture, out var requestOffset))
            {
                await RespondAsync(HttpStatusCode.BadRequest, "Missing or invalid Upload-Offset header");
                return;
            }

            if (requestOffset != offset)
            {
                await RespondAsync(HttpStatusCode.Conflict, "Offset does not match file. File offset: " + offset + ". Request offset: " + requestOffset);
                return;
            }

            try
            {
                offset += await store.AppendDataAsync(fileId, context.Request.Body, context.RequestAborted);
            }
            catch (InvalidOperationException exception)
            {
                await RespondAsync(HttpStatusCode.RequestEntityTooLarge, exception.Message);
                return;
            }

            context.Response.Headers["Upload-Offset"] = offset.ToString(CultureInfo.InvariantCulture);
            if (store is ITusExpirationStore expirationStore)
            {
                var expires = await expirationStore.GetExpirationAsync(fileId, context.RequestAborted);
                if (expires.HasValue)
                {
                    context.Response.Headers["Upload-Expires"] = expires.Value.ToString("R", CultureInfo.InvariantCulture);
                }
            }

            context.Response.StatusCode = (int)HttpStatusCode.NoContent;
            if (offset == await store.GetUploadLengthAsync(fileId, context.RequestAborted))
            {
                await CompleteAsync(store, fileId, events);
            }
        }

        private async Task CompleteAsync(ITusStore store, string fileId, Events events)
        {
            if (events.OnFileCompleteAsync != null)
            {
                await events.OnFileCompleteAsync(new FileCompleteContext { HttpContext = context, Store = store, FileId = fileId });
            }
        }

        /// <summary>
        /// Only incomplete uploads expire.
        /// </summary>
        private async Task<bool> IsExpiredAsync(ITusStore store, string fileId)
        {
            if (!(store is ITusExpirationStore expirationStore))
            {
                return false;
            }

            var expires = await expirationStore.GetExpirationAsync(fileId, context.RequestAborted);
            return expires.HasValue && expires.Value < DateTimeOffset.UtcNow
                && await store.GetUploadOffsetAsync(fileId, context.RequestAborted) != await store.GetUploadLengthAsync(fileId, context.RequestAborted);
        }

        private Task RespondAsync(HttpStatusCode statusCode, string message)
        {
            context.Response.StatusCode = (int)statusCode;
            if (string.IsNullOrEmpty(message))
            {
                return Task.CompletedTask;
            }

            context.Response.ContentType = "text/plain";
            return context.Response.WriteAsync(message);
        }
    }
}
