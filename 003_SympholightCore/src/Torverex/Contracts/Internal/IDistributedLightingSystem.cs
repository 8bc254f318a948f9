using System.Collections.Generic;
using Torverex.Contracts.Internal.KeyValueStore;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The new engine: a database (the block store) and render engines on the network that read
    /// their configuration from it.
    /// </summary>
    public interface IDistributedLightingSystem
    {
        IList<IEngineInstanceId> EngineInstances { get; }

        bool StartDatabase();

        bool StopDatabase();

        bool StartRenderEngine();

        bool StopRenderEngine();

        /// <summary>
        /// Asks every render engine to leave its error state.
        /// </summary>
        void ResetErrorState();

        void ResetErrorState(IEngineInstanceId engineInstanceId);

        /// <summary>
        /// Null for an engine that has not been seen live.
        /// </summary>
        IEngineConfiguration GetEngineConfiguration(IEngineInstanceId engineInstanceId);

        void AddLiveRenderEngine(ILiveEngineENetInterface liveRenderEngine);

        void RemoveLiveRenderEngine(ILiveEngineENetInterface liveRenderEngine);
    }
}
