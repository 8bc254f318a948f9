using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Darken blend method of rgbw effects.
    /// </summary>
    public static class DarkenRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DarkenRgbwBlending", "DarkenRgbwBlending", new ContentClass("DarkenRgbwBlending", "Darken", "The Darken blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
