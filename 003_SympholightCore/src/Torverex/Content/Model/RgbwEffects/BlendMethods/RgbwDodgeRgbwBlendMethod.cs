using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The RgbwDodge blend method of rgbw effects.
    /// </summary>
    public static class RgbwDodgeRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("RgbwDodgeRgbwBlending", "RgbwDodgeRgbwBlending", new ContentClass("RgbwDodgeRgbwBlending", "RgbwDodge", "The RgbwDodge blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
