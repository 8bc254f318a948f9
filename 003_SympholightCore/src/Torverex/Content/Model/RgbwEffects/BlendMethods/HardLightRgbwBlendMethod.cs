using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The HardLight blend method of rgbw effects.
    /// </summary>
    public static class HardLightRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("HardLightRgbwBlending", "HardLightRgbwBlending", new ContentClass("HardLightRgbwBlending", "HardLight", "The HardLight blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
