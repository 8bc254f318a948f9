using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Lighten blend method of rgbw effects.
    /// </summary>
    public static class LightenRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("LightenRgbwBlending", "LightenRgbwBlending", new ContentClass("LightenRgbwBlending", "Lighten", "The Lighten blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
