using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Overlay blend method of rgbw effects.
    /// </summary>
    public static class OverlayRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("OverlayRgbwBlending", "OverlayRgbwBlending", new ContentClass("OverlayRgbwBlending", "Overlay", "The Overlay blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
