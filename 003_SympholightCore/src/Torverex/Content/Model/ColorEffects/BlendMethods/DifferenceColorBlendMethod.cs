using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Difference blend method of color effects.
    /// </summary>
    public static class DifferenceColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DifferenceColorBlending", "DifferenceColorBlending", new ContentClass("DifferenceColorBlending", "Difference", "The Difference blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
