// Stand-in for the product's renderer (Torverex.OldRenderEngine): the state of a rendered frame
// as the engine modules see it; the stand-in renders no frames.
namespace Torverex.OldRenderEngine.Engine.Core
{
    /// <summary>
    /// The state of one rendered frame, holding each module's detail under the module's key.
    /// </summary>
    public interface IStageState
    {
        /// <summary>
        /// The detail kept under the key, or null.
        /// </summary>
        IStageStateDetail FindDetail(object key);
    }
}
