namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The state of a service the program runs (the new engine's database).
    /// </summary>
    public enum ServiceStatus
    {
        Stopped,
        FinishingStartUp,
        Running,
        ShuttingDown,
        Failed
    }
}
