// Stand-in for the product's renderer (Torverex.OldRenderEngine): a render pipeline's channels of
// the DALI input devices; the stand-in mixes nothing into them.
using Torverex.OldRenderEngine.Engine.Channels;

namespace Torverex.OldRenderEngine.Dali.Engine
{
    public sealed class DaliInputChannelsManager : ChannelsManager
    {
    }
}
