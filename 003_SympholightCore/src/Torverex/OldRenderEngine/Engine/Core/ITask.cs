// Stand-in for the product's renderer (Torverex.OldRenderEngine): a unit of render work that a
// worker thread runs; compile-level, the stand-in itself queues no tasks.
namespace Torverex.OldRenderEngine.Engine.Core
{
    /// <summary>
    /// A piece of work run once on a worker thread.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Runs the work on the calling thread.
        /// </summary>
        void Run();
    }
}
