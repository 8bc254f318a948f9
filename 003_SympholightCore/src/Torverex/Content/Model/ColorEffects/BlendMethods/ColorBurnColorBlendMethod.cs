using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The ColorBurn blend method of color effects.
    /// </summary>
    public static class ColorBurnColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ColorBurnColorBlending", "ColorBurnColorBlending", new ContentClass("ColorBurnColorBlending", "ColorBurn", "The ColorBurn blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
