namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// A web host of the program (the REST API, the static file server) that the core starts and
    /// stops as the configuration says.
    /// </summary>
    public interface IWebHostBuilderIntegration
    {
        bool IsRunning { get; }

        void Start(string[] args);

        void Stop();
    }
}
