// Stand-in for tusdotnet: the response headers of the tus protocol that browsers must be allowed
// to read.
namespace tusdotnet.Helpers
{
    public static class CorsHelper
    {
        public static string[] GetExposedHeaders() => new[]
        {
            "Tus-Resumable", "Tus-Version", "Tus-Extension", "Tus-Max-Size",
            "Upload-Offset", "Upload-Length", "Upload-Metadata", "Upload-Concat", "Upload-Expires",
            "Location",
        };
    }
}
