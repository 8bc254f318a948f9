using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The ColorDodge blend method of color effects.
    /// </summary>
    public static class ColorDodgeColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ColorDodgeColorBlending", "ColorDodgeColorBlending", new ContentClass("ColorDodgeColorBlending", "ColorDodge", "The ColorDodge blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
