// Stand-in for the product's renderer (Torverex.OldRenderEngine): the values of a channels
// manager's channels in one rendered frame; the stand-in renders no frames.
using Torverex.OldRenderEngine.Engine.Core;

namespace Torverex.OldRenderEngine.Engine.Channels
{
    /// <summary>
    /// One value per channel, in channel order.
    /// </summary>
    public class ChannelsValues<T> : IStageStateDetail
    {
        public ChannelsValues(int count)
        {
            Values = new T[count];
        }

        public T[] Values { get; }
    }
}
