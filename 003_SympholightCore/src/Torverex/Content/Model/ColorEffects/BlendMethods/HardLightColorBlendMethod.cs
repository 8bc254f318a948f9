using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The HardLight blend method of color effects.
    /// </summary>
    public static class HardLightColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("HardLightColorBlending", "HardLightColorBlending", new ContentClass("HardLightColorBlending", "HardLight", "The HardLight blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
