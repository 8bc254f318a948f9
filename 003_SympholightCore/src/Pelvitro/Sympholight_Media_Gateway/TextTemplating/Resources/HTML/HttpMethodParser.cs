/*
 * Maps an HTTP method name to the HttpMethod enum case-insensitively, by lowering it with the
 * invariant culture, so "GET", "Get" and "get" all give HttpMethod.Get.
 */
namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System;

using SympholightCore.Http.Core;



internal static class HttpMethodParser
{
    public static HttpMethod Parse(string method)
    {
        if (null == method)
            throw new ArgumentNullException(nameof(method));

        // Rejects names that are empty or only whitespace; a name with surrounding spaces, such as
        // " get", passes this check and then falls to Unknown.
        if (string.IsNullOrWhiteSpace(method))
            throw new ArgumentException(@"Parameter cannot be null or empty.", nameof(method));

        // Compare in lower case.
        var methodName = method.ToLowerInvariant();


        switch (methodName)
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

            // Any other name, PATCH included, gives Unknown instead of an exception.
            default:
                return HttpMethod.Unknown;
        }
    }

}
