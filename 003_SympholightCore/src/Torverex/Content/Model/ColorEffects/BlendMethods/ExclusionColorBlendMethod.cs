using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Exclusion blend method of color effects.
    /// </summary>
    public static class ExclusionColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ExclusionColorBlending", "ExclusionColorBlending", new ContentClass("ExclusionColorBlending", "Exclusion", "The Exclusion blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
