// Stand-in for the product's renderer (Torverex.OldRenderEngine): names the channel group that
// came, went or changed its channels.
using System;

namespace Torverex.OldRenderEngine.Engine.Channels.Specification
{
    public sealed class ChannelGroupEventArgs : EventArgs
    {
        public ChannelGroupEventArgs(ChannelGroupSpec groupSpec)
        {
            GroupSpec = groupSpec;
        }

        public ChannelGroupSpec GroupSpec { get; }
    }
}
