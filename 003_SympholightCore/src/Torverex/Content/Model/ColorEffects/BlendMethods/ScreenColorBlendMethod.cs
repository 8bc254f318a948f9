using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Screen blend method of color effects.
    /// </summary>
    public static class ScreenColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("ScreenColorBlending", "ScreenColorBlending", new ContentClass("ScreenColorBlending", "Screen", "The Screen blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
