using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// Describes available HTTP methods.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum HttpMethod
    {
        /// <summary>
        /// Tells to the server that the client wants to establish a HTTP tunnel to the requested URL.
        /// </summary>
        Connect,

        /// <summary>
        /// Deletes a specified resource.
        /// </summary>
        Delete,

        /// <summary>
        /// Requests a specific resource.
        /// </summary>
        Get,

        /// <summary>
        /// Requests only the header of a request.
        /// </summary>
        Head,

        /// <summary>
        /// Describes the communication options.
        /// </summary>
        Options,

        /// <summary>
        /// Submits an entity to the specified resource.
        /// </summary>
        Post,

        /// <summary>
        /// Replaces all representations of the target resource.
        /// </summary>
        Put,

        /// <summary>
        /// Traces the path to a resource.
        /// </summary>
        Trace,

        /// <summary>
        /// Unknown HTTP method.
        /// </summary>
        Unknown
    }
}
