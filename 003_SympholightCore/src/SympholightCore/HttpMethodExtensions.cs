/*
 * Converts an HTTP method name to the HttpMethod enum, case-insensitively; any name outside the
 * eight listed verbs gives Unknown, and null or whitespace-only input throws.
 */
using System;
using SympholightCore.Http.Core;

namespace SympholightCore{
    internal static class HttpMethodExtensions
    {
        /// <summary>
        /// Null throws ArgumentNullException and " " throws ArgumentException. " get" is not
        /// trimmed, so it matches no case and returns Unknown.
        /// </summary>
        public static HttpMethod ToHttpMethod(string method)
        {
            if (null == method)
                throw new ArgumentNullException("method");
            if (string.IsNullOrWhiteSpace(method))
                throw new ArgumentException("Method must not be empty", "method");

            // do a cast-insensitive comparison
            string test = method.ToLowerInvariant();

            // After ToLowerInvariant, "GET", "Get" and "get" all reach the same case.
            switch (test)
            {
                case "connect":
                    return HttpMethod.Connect;
                case "delete":
                    return HttpMethod.Delete;
                case "get":
                    return HttpMethod.Get;
                case "head":
                    return HttpMethod.Head;
                case "options":
                    return HttpMethod.Options;
                case "post":
                    return HttpMethod.Post;
                case "put":
                    return HttpMethod.Put;
                case "trace":
                    return HttpMethod.Trace;
                default:
                    return HttpMethod.Unknown;
            }
        }
    }
}
