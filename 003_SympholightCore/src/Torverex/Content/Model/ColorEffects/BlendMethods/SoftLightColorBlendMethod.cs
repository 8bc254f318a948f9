using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The SoftLight blend method of color effects.
    /// </summary>
    public static class SoftLightColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("SoftLightColorBlending", "SoftLightColorBlending", new ContentClass("SoftLightColorBlending", "SoftLight", "The SoftLight blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
