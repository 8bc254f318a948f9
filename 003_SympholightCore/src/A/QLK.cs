/*
 * Four small internal contracts: an admin module with title, URI and a request handler that
 * returns results; two byte-buffer contracts addressed by IPEndPoint; and a plain HttpContext
 * handler.
 */
namespace A
{
    using SympholightCore.Http.Core;

    internal interface QLK
    {
        string Title { get; }

        string Uri { get; }

        AdminModuleResult[] M(HttpContext context, VLK source, string path, bool flag, System.Collections.Specialized.NameValueCollection parameters);
    }

    internal interface JZK
    {
        int E(byte[] buffer, int count, System.Net.IPEndPoint endPoint);
    }

    internal interface KZK
    {
        void I(byte[] data, System.Net.IPEndPoint endPoint);
    }

    internal interface KJJ
    {
        void E(HttpContext context);
    }
}
