// Stand-in for the product's renderer (Torverex.OldRenderEngine): the colour profiles generic
// fixtures use; the colour maths behind them is not rebuilt here.
using System.Collections.Generic;

namespace Torverex.OldRenderEngine.Rendering.Data
{
    public static class ColorDefaults
    {
        /// <summary>
        /// The profiles of generic colour fixtures, the renderer's own one first.
        /// </summary>
        public static readonly IReadOnlyList<ColorProfile> GenericColorProfiles = new[] { ProPhotoColorProfile.Profile, new ColorProfile("sRGB") };

        public static readonly ColorProfile GenericRgbwProfile = new ColorProfile("RGBW");
    }
}
