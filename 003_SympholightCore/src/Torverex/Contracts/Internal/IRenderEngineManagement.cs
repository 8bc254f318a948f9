namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Runs the new engine's render engine.
    /// </summary>
    public interface IRenderEngineManagement
    {
        bool StartRenderEngine();

        bool StopRenderEngine();
    }
}
