using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Darken blend method of color effects.
    /// </summary>
    public static class DarkenColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DarkenColorBlending", "DarkenColorBlending", new ContentClass("DarkenColorBlending", "Darken", "The Darken blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
