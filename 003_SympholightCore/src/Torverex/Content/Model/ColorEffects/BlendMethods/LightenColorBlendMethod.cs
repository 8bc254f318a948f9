using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Lighten blend method of color effects.
    /// </summary>
    public static class LightenColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("LightenColorBlending", "LightenColorBlending", new ContentClass("LightenColorBlending", "Lighten", "The Lighten blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
