using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The RgbwBurn blend method of rgbw effects.
    /// </summary>
    public static class RgbwBurnBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("BurnRgbwBlending", "BurnRgbwBlending", new ContentClass("BurnRgbwBlending", "RgbwBurn", "The RgbwBurn blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
