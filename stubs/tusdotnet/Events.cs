// Stand-in for tusdotnet: the callbacks of the tus endpoint and their contexts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using tusdotnet.Interfaces;
using tusdotnet.Models.Concatenation;

namespace tusdotnet.Models.Configuration
{
    public class Events
    {
        /// <summary>
        /// Called before every tus request is handled.
        /// </summary>
        public Func<AuthorizeContext, Task> OnAuthorizeAsync { get; set; }

        /// <summary>
        /// Called before an upload is created.
        /// </summary>
        public Func<BeforeCreateContext, Task> OnBeforeCreateAsync { get; set; }

        /// <summary>
        /// Called once all bytes of an upload have arrived.
        /// </summary>
        public Func<FileCompleteContext, Task> OnFileCompleteAsync { get; set; }
    }

    public abstract class EventContext
    {
        public HttpContext HttpContext { get; internal set; }

        public ITusStore Store { get; internal set; }

        public string FileId { get; internal set; }
    }

    public abstract class ValidationContext : EventContext
    {
        public bool HasFailed => StatusCode.HasValue;

        internal HttpStatusCode? StatusCode { get; private set; }

        internal string ErrorMessage { get; private set; }

        public void FailRequest(string message)
        {
            FailRequest(HttpStatusCode.BadRequest, message);
        }

        public void FailRequest(HttpStatusCode statusCode, string message = null)
        {
            StatusCode = statusCode;
            ErrorMessage = message;
        }
    }

    public class AuthorizeContext : ValidationContext
    {
    }

    public class BeforeCreateContext : ValidationContext
    {
        public long UploadLength { get; internal set; }

        public Dictionary<string, Metadata> Metadata { get; internal set; }

        public FileConcat FileConcatenation { get; internal set; }
    }

    public class FileCompleteContext : EventContext
    {
    }
}
