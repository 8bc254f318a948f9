namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The keys under which the web hosts are registered.
    /// </summary>
    public static class WebHostBuilderIntegrationKeys
    {
        public const string Webserver = nameof(Webserver);

        public const string StaticFileWebserver = nameof(StaticFileWebserver);
    }
}
