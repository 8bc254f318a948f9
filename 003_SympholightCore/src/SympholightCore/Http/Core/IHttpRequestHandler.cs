namespace SympholightCore.Http.Core
{
    /// <summary>
    /// Handles HTTP requests for a specific key.
    /// </summary>
    public interface IHttpRequestHandler
    {
        /// <summary>
        /// The key used to route requests to this handler.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Decided per URL, so one handler can mix open and protected paths.
        /// </summary>
        bool RequiresAuthentication(HttpServer server, string url);

        void Handle(HttpContext context);
    }
}
