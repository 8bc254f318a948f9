using System;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// Raised when the built-in HTTP server cannot start or stop listening.
    /// </summary>
    public class HttpException : Exception
    {
        public HttpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
