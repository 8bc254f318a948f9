using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.BlendMethods
{
    /// <summary>
    /// The Exclusion blend method of rgbw effects.
    /// </summary>
    public static class ExclusionRgbwBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ExclusionRgbwBlending", "ExclusionRgbwBlending", new ContentClass("ExclusionRgbwBlending", "Exclusion", "The Exclusion blend method of rgbw effects.", RgbwBlendMethod.Class, null, null));
    }
}
