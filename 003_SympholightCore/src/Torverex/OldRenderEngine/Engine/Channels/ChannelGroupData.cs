// Stand-in for the product's renderer (Torverex.OldRenderEngine): the channel groups of one
// rendered frame, with their positions of type TPosition (2D or 3D). The stand-in renders no
// frames, so it holds nothing; the authoring tool's frame buffer only keeps a reference to it.
namespace Torverex.OldRenderEngine.Engine.Channels
{
    public sealed class ChannelGroupData<TPosition>
    {
    }
}
