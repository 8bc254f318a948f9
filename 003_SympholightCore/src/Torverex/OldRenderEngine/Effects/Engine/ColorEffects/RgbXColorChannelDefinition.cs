// Stand-in for the product's renderer (Torverex.OldRenderEngine): one channel of a colour
// definition, the channel's type and how much red, green and blue its light holds. The colour
// maths that mixes such channels is not rebuilt here; the stand-in only holds the definition.
using Torverex.Devices.Contracts.Internal.Rendering;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects
{
    public sealed class RgbXColorChannelDefinition
    {
        public RgbXColorChannelDefinition(ChannelType channelType, float redPartFactor, float greenPartFactor, float bluePartFactor)
        {
            ChannelType = channelType;
            RedPartFactor = redPartFactor;
            GreenPartFactor = greenPartFactor;
            BluePartFactor = bluePartFactor;
        }

        public ChannelType ChannelType { get; }

        public float RedPartFactor { get; }

        public float GreenPartFactor { get; }

        public float BluePartFactor { get; }
    }
}
