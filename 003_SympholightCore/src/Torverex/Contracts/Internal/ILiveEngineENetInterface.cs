namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// A render engine found on the network.
    /// </summary>
    public interface ILiveEngineENetInterface
    {
        IEngineInstanceId EngineId { get; }
    }
}
