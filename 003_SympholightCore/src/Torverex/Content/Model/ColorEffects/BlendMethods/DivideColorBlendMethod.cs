using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.BlendMethods
{
    /// <summary>
    /// The Divide blend method of color effects.
    /// </summary>
    public static class DivideColorBlendMethod
    {
        public static readonly ContentObjectType Type = new ContentObjectType("DivideColorBlending", "DivideColorBlending", new ContentClass("DivideColorBlending", "Divide", "The Divide blend method of color effects.", ColorBlendMethod.Class, null, null));
    }
}
