using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Screen blend method of rgbw effects.
    /// </summary>
    public static class ScreenRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ScreenRgbwBlending", "ScreenRgbwBlending", new ContentClass("ScreenRgbwBlending", "Screen", "The Screen blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
