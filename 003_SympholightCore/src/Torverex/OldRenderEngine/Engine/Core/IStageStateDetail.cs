// Stand-in for the product's renderer (Torverex.OldRenderEngine): one module's part of the state
// of a rendered frame; the stand-in renders no frames.
namespace Torverex.OldRenderEngine.Engine.Core
{
    /// <summary>
    /// A module's data in the state of one rendered frame (e.g. the values of its channels).
    /// </summary>
    public interface IStageStateDetail
    {
    }
}
