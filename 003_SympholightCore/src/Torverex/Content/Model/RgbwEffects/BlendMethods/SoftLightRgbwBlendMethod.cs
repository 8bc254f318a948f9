using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The SoftLight blend method of rgbw effects.
    /// </summary>
    public static class SoftLightRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("SoftLightRgbwBlending", "SoftLightRgbwBlending", new ContentClass("SoftLightRgbwBlending", "SoftLight", "The SoftLight blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
