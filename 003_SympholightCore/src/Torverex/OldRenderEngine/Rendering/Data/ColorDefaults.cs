// Stand-in for the product's renderer (Torverex.OldRenderEngine): the colour profiles generic
// fixtures use; the colour maths behind them is not rebuilt here.
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Rendering;

namespace Torverex.OldRenderEngine.Rendering.Data
{
    public static class ColorDefaults
    {
        /// <summary>
        /// The profiles of generic colour fixtures, the renderer's own one first.
        /// </summary>
        public static readonly IReadOnlyList<ColorProfile> GenericColorProfiles = new[] { ProPhotoColorProfile.Profile, new ColorProfile("sRGB") };

        public static readonly ColorProfile GenericRgbwProfile = new ColorProfile("RGBW");

        // The shared colour channel types (channel types compare by reference).
        public static readonly ChannelType DefaultChannelsRed = new ChannelType("Red");
        public static readonly ChannelType DefaultChannelsGreen = new ChannelType("Green");
        public static readonly ChannelType DefaultChannelsBlue = new ChannelType("Blue");
        public static readonly ChannelType DefaultChannelsWhite = new ChannelType("White");
        public static readonly ChannelType DefaultChannelsAmber = new ChannelType("Amber");
    }
}
