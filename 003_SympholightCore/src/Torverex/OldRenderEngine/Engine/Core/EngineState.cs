// Stand-in for the product's renderer (Torverex.OldRenderEngine): the states of the engine's
// cycle as the program shows them.
namespace Torverex.OldRenderEngine.Engine.Core
{
    public enum EngineState
    {
        /// <summary>
        /// The cycle was never started.
        /// </summary>
        NotInitialized,

        /// <summary>
        /// The cycle runs and moves the sequences on.
        /// </summary>
        Running,

        /// <summary>
        /// The cycle runs but is paused (while the show's model changes).
        /// </summary>
        Open,

        /// <summary>
        /// The cycle was stopped.
        /// </summary>
        Closed,
    }
}
